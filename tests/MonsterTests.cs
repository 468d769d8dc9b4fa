/*
 * These tests check how dungeon creatures behave across turns. Each test enters a level through
 * DungeonRun, clears it, places creatures at offsets from the hero, and then issues taps or waits.
 * Afterwards it asserts on creature counts, cells, health and part state. Put and Clear are used
 * only after an Enter, and several scenarios run one after another inside a single test, each
 * starting from a fresh Clear. Brain.Scary and Brain.Rage are static counters, so their values
 * carry over from test to test.
 */
using System.Linq;
using QualeVel;
using QualeVel.Parts;
using Xunit;

/// <summary>The dungeon's creatures doing what their parts say, turn by turn as the hero waits or strikes.</summary>
public class MonsterTests
{
	/// <summary>
	/// Each wait command is one hero turn in which the creatures act. A Turns value of zero or less
	/// issues no command.
	/// </summary>
	static void Wait(int Turns)
	{
		for (int i = 0; i < Turns; i++) DungeonRun.Do("tap Command-Wait");
	}

	[Fact]
	public void SlimesGrowBurstIntoPuddlesAndHatchFromThem()
	{
		DungeonRun.Enter("Woods1_Easy");
		DungeonRun.Clear();
		// The offset (1,0) is the cell that the East command strikes, as the kill at 27 relies on.
		// Likewise (0,1) is the cell struck by North.
		DungeonRun.Put("BabyBlackSlime_EASY", 1, 0);
		// After seven turns no baby is left, and the big slime must stand in the baby's own cell.
		// So the test expects it to grow in place, not to wander off.
		Wait(7);
		Assert.Equal(0, DungeonRun.Count("BabyBlackSlime_EASY"));
		Actor Big = DungeonRun.Map.FindObject("BigBlackSlime_EASY");
		Assert.Same(DungeonRun.At(1, 0), Big.CurrentCell);

		// With health 1, a single East strike kills it. The burst must then leave at least two
		// puddles.
		Big.GetPart<Combat>().Health = 1;
		DungeonRun.Do("tap Command-East");
		Assert.True(Big.Dead);
		Assert.True(DungeonRun.Count("BlackSlimePuddle") >= 2);

		DungeonRun.Clear();
		DungeonRun.Put("GreenSlime", 0, 1).GetPart<Combat>().Health = 1;
		DungeonRun.Do("tap Command-North");
		// The number of puddles is recorded so that the hatch check at 38 can require one green
		// slime per puddle after five waits.
		int Eggs = DungeonRun.Count("GreenSlimePuddle");
		Assert.True(Eggs >= 1);
		Wait(5);
		Assert.Equal(0, DungeonRun.Count("GreenSlimePuddle"));
		Assert.Equal(Eggs, DungeonRun.Count("GreenSlime"));
	}

	[Fact]
	public void BlueAndPurplePuddlesHurtWhoeverStepsIn()
	{
		DungeonRun.Enter("Swamp1_Easy");
		DungeonRun.Clear();
		// The Combat reference is kept for the whole test, so both health ranges are read from the
		// hero's same part.
		Combat Health = DungeonRun.Hero.GetPart<Combat>();
		Actor Blue = DungeonRun.Put("BlueSlimePuddle", 1, 0);
		DungeonRun.Do("tap Command-East");
		// Stepping into the puddle destroys it. The 97-98 range is the hero's health after that
		// one step.
		Assert.True(Blue.bDestroyed);
		Assert.InRange(Health.Health, 97, 98);

		DungeonRun.Clear();
		DungeonRun.Put("PurpleSlimePuddle", 0, 1);
		DungeonRun.Do("tap Command-North");
		Assert.Equal(0, DungeonRun.Count("PurpleSlimePuddle"));
		// The hero is always on the bolt's path: "Hard" (the default difficulty) does 6-8.
		Assert.InRange(Health.Health, 92, 94);
	}

	[Fact]
	public void SpawnersWizardsBellsAndBurrowersBringMore()
	{
		DungeonRun.Enter("Woods1_Easy");
		DungeonRun.Clear();
		// Six turns are allowed for the spawner to produce at least one mushroom.
		DungeonRun.Put("MushroomSpawner", 1, 0);
		Wait(6);
		Assert.True(DungeonRun.Count("MushroomGuy") >= 1);

		// Killing one of a pack sends the others underground; they come up beside the hero.
		DungeonRun.Clear();
		DungeonRun.Put("MushroomGuy", 1, 0).GetPart<Combat>().Health = 1;
		Actor Second = DungeonRun.Put("MushroomGuy", 1, 1);
		Actor Third = DungeonRun.Put("MushroomGuy", 1, -1);
		// The East tap kills the weak mushroom, and the extra wait gives the rest of the pack a
		// turn to react. A burrowed creature has no cell, which is why Second's cell must be null.
		DungeonRun.Do("tap Command-East", "tap Command-Wait");
		Assert.Null(Second.CurrentCell);
		Assert.Equal(BurrowSpawnPackState.Burrowed, Third.GetPart<BurrowSpawnPack>().State);
		Wait(6);
		// After six more turns it has surfaced at distance 1 from the hero, and its state is back
		// to Normal.
		Assert.Equal(1, Second.CellDistanceTo(DungeonRun.Hero));
		Assert.Equal(BurrowSpawnPackState.Normal, Second.GetPart<BurrowSpawnPack>().State);
		// Thirty frames let the surfacing play out, so the first bone's x scale ends at exactly 1.
		Program.Run("frames 30");
		Assert.Equal(1f, Second.pPhysics.Skeleton.Bones[0].BoneObject.transform.localScale.x);

		// A leaf pile's mushrooms are a pack of their own: another pack's loss leaves them be.
		DungeonRun.Clear();
		// These settings must leave exactly one mushroom once the pile is struck; otherwise Single
		// at 92 throws.
		Rules.SetPrefInt("forcemushroom", 1);
		Leaves Pile = DungeonRun.Put("Leaves", -1, 0).GetPart<Leaves>();
		Pile.LootChance = 0;
		Pile.SpawnChance = 100;
		Pile.Number = "1";
		DungeonRun.Do("tap Command-West");
		DungeonRun.Settle();
		Actor Popped = DungeonRun.Map.GetActors("MushroomGuy").Single();
		Actor Victim;
		// The index that Spawn returns selects the Compass command that strikes Victim.
		int Side = DungeonTests.Spawn("MushroomGuy", out Victim);
		Victim.GetPart<Combat>().Health = 1;
		DungeonRun.Do("tap " + DungeonTests.Compass[Side]);
		Assert.True(Victim.Dead);
		// The popped mushroom must still be Normal, so the other pack's loss did not send it
		// underground.
		Assert.Equal(BurrowSpawnPackState.Normal, Popped.GetPart<BurrowSpawnPack>().State);

		DungeonRun.Enter("Hills1_Easy");
		DungeonRun.Clear();
		// Five turns of the wizard must leave exactly one GoatDoor on the map.
		DungeonRun.Put("GoatWizard_EASY", 1, 0);
		Wait(5);
		Assert.Equal(1, DungeonRun.Count("GoatDoor"));
		DungeonRun.Clear();
		// Killing this one with a single strike must leave exactly one mauler.
		DungeonRun.Put("BizGoatfolk_EASY", 1, 0).GetPart<Combat>().Health = 1;
		DungeonRun.Do("tap Command-East");
		Assert.Equal(1, DungeonRun.Count("GoatfolkMauler_EASY"));
	}

	[Fact]
	public void AScarecrowFrightensAndARagecrowMaddensForThreeTurns()
	{
		DungeonRun.Enter("Woods1_Easy");
		DungeonRun.Clear();
		DungeonRun.Put("Scarecrow", 0, 1);
		DungeonRun.Put("MushroomGuy_Hard", 1, 0);
		// The counter is 1 as soon as the scarecrow is placed, before any turn passes. It is back
		// to 0 at 127, once the scarecrow has gone.
		Assert.Equal(1, Brain.Scary);
		Wait(1);
		Skeleton Look = DungeonRun.Map.FindObject("MushroomGuy_Hard").pPhysics.Skeleton;
		// The bone is captured after the first turn so that 125 can check that a later turn reuses
		// the same object rather than adding a second one.
		Bone Feared = Look.NamedBones["spells/feared"];
		Wait(1);
		// The mushroom beside the hero dared not strike; its fright stays the one overlay.
		Assert.Equal(100, DungeonRun.Hero.GetPart<Combat>().Health);
		Assert.Same(Feared, Look.NamedBones["spells/feared"]);
		Wait(1);
		Assert.Equal(0, Brain.Scary);
		Assert.Equal(0, DungeonRun.Count("Scarecrow"));

		DungeonRun.Clear();
		DungeonRun.Put("Ragecrow", 0, 1);
		// The two frogs are placed next to each other and both next to the hero.
		Actor[] Frogs = { DungeonRun.Put("Frog_EASY", 1, 0), DungeonRun.Put("Frog_EASY", 1, -1) };
		Assert.Equal(1, Brain.Rage);
		Wait(3);
		// The frogs fought each other, not the hero beside them.
		Assert.Equal(100, DungeonRun.Hero.GetPart<Combat>().Health);
		// At least one frog must be dead or below 4 health. The hero's health stays at 100 at 136.
		Assert.Contains(Frogs, F => F.Dead || F.GetPart<Combat>().Health < 4);
		Assert.Equal(0, Brain.Rage);
	}

	[Fact]
	public void SpidersSpinWebsAndPoisonSpidersPoison()
	{
		DungeonRun.Enter("Swamp1_Easy");
		DungeonRun.Clear();
		Actor Spider = DungeonRun.Put("BabySpider_EASY", 1, 1);
		// Home is kept so that both the move and the web can be checked against it.
		Cell Home = Spider.CurrentCell;
		Wait(3);
		Assert.NotSame(Home, Spider.CurrentCell);
		// Any cell except Home that holds a Web passes.
		Assert.Contains(DungeonRun.Map.AllCells, C => C != Home && C.HasActor("Web"));

		// A voider spider in line snorts, then charges and strikes once (2-3) on arrival.
		DungeonRun.Clear();
		// The spider is added directly to the cell three steps along a free line from the hero,
		// not through Put.
		DungeonTests.Along(DungeonTests.FreeLine(3), 3).AddActor("VoiderSpider_EASY");
		Wait(2);
		Assert.InRange(DungeonRun.Hero.GetPart<Combat>().Health, 97, 98);

		DungeonRun.Clear();
		DungeonRun.Put("PoisonSpider_EASY", 1, 0);
		// The loop waits one turn at a time, up to six turns, and stops as soon as the hero is
		// poisoned. The assertion that follows fails if the poison never lands.
		for (int i = 0; i < 6 && !DungeonRun.Hero.HasEffect("Poisoned"); i++) Wait(1);
		Assert.True(DungeonRun.Hero.HasEffect("Poisoned"));
	}
}
