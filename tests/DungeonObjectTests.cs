using System.Linq;
using QualeVel;
using QualeVel.Parts;
using UnityEngine;
using Xunit;

/// <summary>
/// A dungeon run set out as the equipment screen's Start sets one out (a fresh program on a fresh data folder, the
/// dungeon and level chosen, the Adventure scene loaded), and the hero's turns as the host types them.
/// </summary>
static class DungeonRun
{
	internal static void Enter(string Dungeon, int Level = 1)
	{
		Brain.Scary = 0;
		Brain.Rage = 0;
		DungeonTests.Enter(Seed: 1, Dungeon: Dungeon, Level: Level);
		for (int i = 0; i < 100 && !Program.Run("show").Contains("view Dungeon"); i++) { }
		for (int i = 0; i < 150 && (!Controller.IsPlayerTurn() || Hero.IsWaiting()); i++) Program.Run("frames 1");
	}

	internal static AdventureController Controller { get { return AdventureController.Controller; } }
	internal static Actor Hero { get { return Controller.Player; } }
	internal static Map Map { get { return AdventureController.CurrentMap_; } }

	/// <summary>Only the hero is left on the level, with health to spare.</summary>
	internal static void Clear(int Health = 100)
	{
		foreach (Actor A in Map.AllCells.SelectMany(C => C.Actors).Distinct().ToArray())
		{
			if (A != Hero) A.Destroy();
		}
		Combat C2 = Hero.GetPart<Combat>();
		C2._MaxHealth = Health;
		C2.Health = Health;
		Program.Run("frames 2");
	}

	/// <summary>The cell dx, dy from the hero (the four beside the start are always floor of its room).</summary>
	internal static Cell At(int dx, int dy) { return Map.GetCell(Hero.CurrentCell.x + dx, Hero.CurrentCell.y + dy); }

	internal static Actor Put(string Blueprint, int dx, int dy) { return At(dx, dy).AddActor(Blueprint); }

	/// <summary>Types the commands, each played out (until the hero may act again), and returns what the host shows then.</summary>
	internal static string Do(params string[] Commands)
	{
		foreach (string Command in Commands)
		{
			Program.Run(Command);
			for (int i = 0; i < 150 && (!Controller.IsPlayerTurn() || Hero.IsWaiting()); i++) Program.Run("frames 1");
			Program.Run("frames 10");
		}
		return Program.Run("show");
	}

	/// <summary>Lets flying loot land, cashing any consumable offered and closing chats, back to the map.</summary>
	internal static void Settle(int Frames = 40)
	{
		Program.Run("frames " + Frames);
		for (int i = 0; i < 8 && ViewManager.Manager.CurrentView.ViewID != "Dungeon"; i++)
		{
			Program.Run(ViewManager.Manager.CurrentView.ViewID == "Chat" ? "tap TapCommand{nopunch}-TapChatDialog" : "tap Command-Discard");
			Program.Run("frames 40");
		}
	}

	internal static int Count(string Blueprint) { return Map.AllCells.SelectMany(C => C.Actors).Distinct().Count(A => A.Blueprint == Blueprint); }
}

/// <summary>The dungeon's objects doing their work when the hero bumps, opens, breaks or steps on them.</summary>
public class DungeonObjectTests
{
	[Fact]
	public void ChestsOpenForGoldAndTheirItems()
	{
		DungeonRun.Enter("Swamp1_Easy");
		DungeonRun.Clear();
		Cell Start = DungeonRun.Hero.CurrentCell;
		Actor Chest = DungeonRun.Put("Chest", 1, 0);
		DungeonRun.Put("GoldChest", -1, 0);
		DungeonRun.Put("TutorialChest", 0, 1);
		DungeonRun.Put("AccessoryChest", 0, -1);

		string Shown = DungeonRun.Do("tap Command-East");
		Assert.True(Chest.GetPart<Chest>().Opened);
		Assert.Contains("sprite BaseItemAtlas1,ChestOpen", Shown);
		Assert.Equal(6, DungeonRun.Controller.GoldCollected);
		DungeonRun.Settle();
		int Gold = DungeonRun.Controller.GoldCollected;
		Assert.Contains("sprite BaseItemAtlas1,GoldChestOpen", DungeonRun.Do("tap Command-West"));
		Assert.Equal(Gold + 3, DungeonRun.Controller.GoldCollected);
		DungeonRun.Settle();
		DungeonRun.Do("tap Command-North");
		DungeonRun.Settle();
		DungeonRun.Do("tap Command-South");
		DungeonRun.Settle();

		// Chests stand in the way; the tutorial and accessory chests' items flew to the hero and are kept.
		Assert.Same(Start, DungeonRun.Hero.CurrentCell);
		string[] Found = DungeonRun.Controller.ItemEntries.Select(E => E.Message).ToArray();
		Assert.Contains("Flaming Pitchfork", Found);
		Assert.Contains("Alchemist's Vial", Found);
		Assert.Contains("Pitchfork_Flaming", Rules.UnlockedItems);
	}

	[Fact]
	public void JarsAndLeavesBreakUnderfootAndDropLoot()
	{
		DungeonRun.Enter("Woods1_Easy");
		DungeonRun.Clear();
		Cell Start = DungeonRun.Hero.CurrentCell;
		Actor Jar = DungeonRun.Put("Jar", 1, 0);
		DungeonRun.Do("tap Command-East");
		Assert.True(Jar.bDestroyed);
		Assert.Same(Start.GetCellFromDirection("E"), DungeonRun.Hero.CurrentCell);
		Assert.InRange(DungeonRun.Controller.GoldCollected, 1, 3);
		DungeonRun.Settle();

		int Gold = DungeonRun.Controller.GoldCollected;
		Actor Leaves = DungeonRun.Put("Leaves", -1, 0);
		Leaves.GetPart<Leaves>().LootChance = 100;
		DungeonRun.Do("tap Command-West");
		Assert.True(Leaves.bDestroyed);
		Assert.Same(Start, DungeonRun.Hero.CurrentCell);
		Assert.Equal(Gold + 1, DungeonRun.Controller.GoldCollected);
	}

	[Fact]
	public void AShrineAnswersAPrayerAndTheHeartShrineHeals()
	{
		DungeonRun.Enter("Woods1_Easy");
		DungeonRun.Clear(10);
		Combat Health = DungeonRun.Hero.GetPart<Combat>();
		Health.Health = 3;
		DungeonRun.Put("HeartShrine", -1, 0);
		Assert.Contains("You are blessed with restored life.", DungeonRun.Do("tap Command-West"));
		Assert.Equal(10, Health.Health);

		Actor Shrine = DungeonRun.Put("Shrine", 1, 0);
		Assert.Contains("Your prayers", DungeonRun.Do("tap Command-East"));
		Assert.True(Shrine.GetPart<Shrine>().bTriggered);
		// Both stand in their cells as low walls.
		Assert.Equal((int)Cell.WallType.Column, Shrine.CurrentCell.Wall);
	}

	[Fact]
	public void LilyPadsBurnTeleportAndCallWisps()
	{
		DungeonRun.Enter("Swamp1_Easy");
		DungeonRun.Clear();
		Actor Fire = DungeonRun.Put("LilypadFire", 1, 0);
		Actor Frog = DungeonRun.Put("Frog_EASY", 1, 1);
		DungeonRun.Do("tap Command-East");
		Assert.True(Fire.bDestroyed);
		Assert.True(Frog.Dead);
		DungeonRun.Settle();

		Cell Far = DungeonRun.At(-2, 0);
		DungeonRun.Put("LilypadTeleport", 0, 1);
		DungeonRun.Put("LilypadTeleport", -2, 0);
		DungeonRun.Do("tap Command-North");
		Assert.Same(Far, DungeonRun.Hero.CurrentCell);

		Actor Wisp = DungeonRun.Put("LilypadWisp", 1, 0);
		DungeonRun.Do("tap Command-East");
		Assert.True(Wisp.bDestroyed);
		Assert.InRange(DungeonRun.Count("Wisp_EASY"), 1, 2);
	}

	[Fact]
	public void GoatCheeseHealsItsCloudHurtsAndMushroomPatchesAmbush()
	{
		DungeonRun.Enter("Hills1_Easy");
		DungeonRun.Clear();
		Combat Health = DungeonRun.Hero.GetPart<Combat>();
		Health.Health = 50;
		Actor Cheese = DungeonRun.Put("GoatCheese", 1, 0);
		DungeonRun.Do("tap Command-East");
		Assert.True(Cheese.bDestroyed);
		Assert.Equal(52, Health.Health);

		DungeonRun.Put("GoatCheeseCloud", -1, 0);
		DungeonRun.Do("tap Command-West", "tap Command-Wait");
		Assert.Equal(50, Health.Health);

		DungeonRun.Put("MushroomPatch", 0, 1);
		DungeonRun.Do("tap Command-North");
		Assert.True(DungeonRun.Count("MushroomGuy") >= 1);
		Assert.True(DungeonRun.Map.FindObject("MushroomPatch").GetPart<MushroomPatch>().Fired);
	}
}
