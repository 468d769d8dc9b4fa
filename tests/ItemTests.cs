/*
 * Tests the items and abilities of a dungeon run on top of the run helpers imported from
 * DungeonTests, such as Enter, Hero, Along, FreeLine and UseAbility. Items go into the hero's item
 * slot and are used through the UseItem view; found loot is spawned and answered with Keep,
 * Discard or Use. Slot fills ability slots 1 to 4 with other classes' abilities through reflection
 * and rebuilds the HUD so their buttons exist. Between steps, NextTurn waits until the hero may
 * act and then refills stamina and health, so each stamina check reads an ability's cost as the
 * drop from a full bar. Put and Clear add and remove monsters along a line that FreeLine has found
 * free.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using QualeVel;
using QualeVel.Parts;
using UnityEngine;
using Xunit;
using static DungeonTests;

/// <summary>Items in a run (issue 9): potions and scrolls, equipment, and the abilities the Identity Crisis potion hands out.</summary>
public class ItemTests
{
	/// <summary>
	/// Read afresh each time, because every Enter makes a new controller.
	/// </summary>
	static AdventureController C { get { return AdventureController.Controller; } }

	/// <summary>Uses the item from the item slot, as its button does.</summary>
	static void UseFromSlot(string Item)
	{
		// The item goes straight into the slot, with no pickup.
		C.ItemSlot = Item;
		Program.Run("tap Command-UseItem");
		// The item button opens the UseItem view first, and Use is pressed there.
		Assert.Equal("UseItem", View());
		Program.Run("tap Command-Use");
	}

	/// <summary>Lets the others take their turn, then refills the hero's health and stamina.</summary>
	static void NextTurn()
	{
		Program.Run("frames 10");
		// At most 60 checks of five frames each, stopping once it is the player's turn and the
		// hero may act.
		for (int n = 0; n < 60 && !(C.IsPlayerTurn() && Hero.AllowedToAct()); n++)
		{
			Program.Run("frames 5");
		}
		// The refill makes the next ability's stamina and damage checks start from full.
		C.Stamina = C.MaxStamina;
		Hero.GetPart<Combat>().Health = 10;
	}

	/// <summary>Puts the abilities in slots 1 to 4, as the Identity Crisis potion does, and rebuilds the HUD.</summary>
	static void Slot(params string[] Abilities)
	{
		for (int i = 0; i < Abilities.Length; i++)
		{
			// Slots 1 to 4 are replaced by new instances of the named types, and slot 0 is kept.
			C.PlayerClass._Abilites[i + 1] = (BaseAdventuringAbility)Activator.CreateInstance(typeof(AdventureController).Assembly.GetType("QualeVel." + Abilities[i]));
		}
		C.PlayerClass.FinalizeAbilities();
		// Switching to Blank and back around Recreate rebuilds the dungeon HUD with buttons for
		// the new abilities.
		C.Views.SetView("Blank");
		ViewManager.Manager["Dungeon"].Recreate();
		C.Views.SetView("Dungeon");
	}

	static Actor Put(int i, int Distance, string Blueprint = "MushroomGuy_SAVAGE")
	{
		// Distance counts cells from the hero towards side i, so Put(i, 1) is adjacent.
		return Along(i, Distance).AddActor(Blueprint);
	}

	static void Clear(params Actor[] Actors)
	{
		foreach (Actor A in Actors)
		{
			// Actors already destroyed, such as one turned into a jar, are skipped; the two frames
			// let the cells update.
			if (!A.bDestroyed) A.Destroy();
		}
		Program.Run("frames 2");
	}

	[Fact]
	public void AFoundPotionIsKeptCashedOrUsedAndAKeptOneIsUsedFromTheItemButton()
	{
		Enter();
		// Low health makes the heart's healing visible; the loot is dropped on the hero's own
		// cell.
		Hero.GetPart<Combat>().Health = 3;
		C.SpawnLoot(Hero.CurrentCell, 0, "AlwaysHeart");
		Program.Run("frames 60");
		string Shown = Program.Run("show");
		Assert.Contains("view UseItem", Shown);
		Assert.Contains("text \"Health Potion\"", Shown);
		Assert.Contains("text \"Cash\"", Shown);
		Program.Run("tap Command-Keep");
		Assert.Equal("HealthPotion", C.ItemSlot);
		// A kept potion is labelled by the item button at 110,586.
		Assert.Contains("text \"Health Potion\" @110,586", Program.Run("show"));

		int Gold = Rules.GetResource("Gold");
		C.SpawnLoot(Hero.CurrentCell, 0, "AlwaysHeart");
		Program.Run("frames 60");
		// Discarding a found potion cashes it in for 3 gold and leaves the kept one in the slot.
		Program.Run("tap Command-Discard");
		Program.Run("frames 60");
		Assert.Equal(Gold + 3, Rules.GetResource("Gold"));
		Assert.Equal("HealthPotion", C.ItemSlot);

		C.SpawnLoot(Hero.CurrentCell, 0, "AlwaysHeart");
		Program.Run("frames 60");
		// A found potion used at once heals the hero without touching the slot.
		Program.Run("tap Command-Use");
		Assert.Equal(10, Health(Hero));
		Assert.Equal("HealthPotion", C.ItemSlot);

		Hero.GetPart<Combat>().Health = 3;
		// Using the kept potion empties the slot and returns to the dungeon view.
		Program.Run("tap Command-UseItem");
		Program.Run("tap Command-Use");
		Assert.Equal("Dungeon", View());
		Assert.Equal(10, Health(Hero));
		Assert.Equal(string.Empty, C.ItemSlot);
	}

	[Fact]
	public void EachPotionDoesWhatItsCodeSays()
	{
		Enter();
		Combat Hp = Hero.GetPart<Combat>();
		Hp.Health = 3;
		C.Stamina = 1;
		// Goat's milk refills both health and stamina: health goes from 3 to 10 and stamina from 1
		// to 5.
		UseFromSlot("GoatsMilk");
		Assert.Equal(10, Hp.Health);
		Assert.Equal(5, C.Stamina);
		C.Stamina = 1;
		UseFromSlot("StaminaPotion");
		Assert.Equal(5, C.Stamina);
		UseFromSlot("StoneskinPotion");
		Assert.Equal(6, Hp.StoneHealth);
		// A hit of 4 leaves one stone heart of the three drawn.
		Hp.Health -= 4;
		// One frame lets the HUD redraw the hearts before they are counted.
		Program.Run("frames 1");
		Assert.Single(Regex.Matches(Program.Run("show"), "StoneHeart @"));
		UseFromSlot("BeserkerPotion");
		Assert.True(Hero.HasEffect("Beserk"));

		// Hasted, the hero moves twice before a monster two cells off takes its step.
		UseFromSlot("HastePotion");
		// Haste lasts 30.
		Assert.Equal(30, Hero.GetEffect("Hasted").Duration);
		// The HUD rebuilt by the options screen's compass shows the running effects again.
		Program.Run("tap Command-Options");
		// Tapping the compass rebuilds the HUD.
		Program.Run("tap Command-Compass1");
		Program.Run("tap Command-Back");
		// Each running effect has a HUD child named Effect followed by its number.
		Assert.True(ViewManager.Manager["Dungeon"].HasChild("Effect" + Hero.GetEffect("Hasted").nEffect));
		int i = FreeLine(2);
		Actor M = Put(i, 2);
		// The first wait is the hasted extra turn, so the monster has not moved; after the second
		// wait it has stepped one cell closer.
		Program.Run("key Period");
		Program.Run("frames 30");
		Assert.Same(Along(i, 2), M.CurrentCell);
		Program.Run("key Period");
		Program.Run("frames 30");
		Assert.Same(Along(i, 1), M.CurrentCell);

		// The berserk hero hits for double: 2-4 doubled.
		Program.Run("key " + Keys[i]);
		// Berserk doubles the hit, so only three results are possible, one for each doubled roll.
		Program.Run("frames 30");
		Assert.Contains(Health(M), new[] { 4, 6, 8 });

		UseFromSlot("InvisibilityPotion");
		// Invisibility lasts 50.
		Assert.Equal(50, Hero.GetEffect("Hidden").Duration);
	}

	[Fact]
	public void EachScrollWithoutATargetDoesWhatItsCodeSays()
	{
		Enter();
		// The monster is put next to the hero so that the untargeted scrolls reach it.
		int i = FreeLine(1);
		Actor M = Put(i, 1);
		UseFromSlot("FrostyConeScroll");
		Assert.True(M.HasEffect("Frozen"));
		UseFromSlot("ScrollEnthrallment");
		Assert.False(M.IsHostile());
		// Pottery replaces the monster with a Jar on its cell.
		UseFromSlot("PotteryScroll");
		Assert.True(M.bDestroyed);
		Assert.NotNull(Along(i, 1).GetActorWithBlueprint("Jar"));

		// Friends are non-player combat actors that are not hostile; summoning adds two or three.
		int Friends = C.CurrentMap.AllCells.Count(X => X.CombatObject != null && !X.CombatObject.IsPlayer() && !X.CombatObject.IsHostile());
		UseFromSlot("ScrollSummoning");
		Assert.InRange(C.CurrentMap.AllCells.Count(X => X.CombatObject != null && !X.CombatObject.IsPlayer() && !X.CombatObject.IsHostile()), Friends + 2, Friends + 3);

		// Wonder is measured by all actors on the map, which rise by 8 to 12.
		int Things = C.CurrentMap.AllCells.Sum(X => X.Actors.Count);
		UseFromSlot("ScrollWonder");
		Assert.InRange(C.CurrentMap.AllCells.Sum(X => X.Actors.Count), Things + 8, Things + 12);

		// The chest goes on an unseen free cell, so becoming visible can only come from the
		// scroll.
		Cell Chest = C.CurrentMap.AllCells.First(X => X.IsWalkable() && X.IsReallyEmpty() && !X.Visible);
		Chest.AddActor("Chest");
		UseFromSlot("TreasureFindScroll");
		Assert.True(Chest.Visible);
		// No targeting view opens for this scroll.
		Assert.Equal("Dungeon", View());
	}

	[Fact]
	public void FireballAndTeleportScrollsAreAimedInTheTargetingView()
	{
		Enter();
		int i = FreeLine(3);
		Actor M = Put(i, 3);
		// The fireball opens the targeting view: the arrow key moves the aim and Return fires.
		UseFromSlot("FireballScroll");
		Assert.Equal("TargetedAbility", View());
		Program.Run("key " + Keys[i]);
		Program.Run("key Return");
		Program.Run("frames 30");
		Assert.Equal("Dungeon", View());
		// The monster three cells away takes 4 to 8 damage, and the scroll leaves the slot.
		Assert.InRange(Health(M), 12 - 8, 12 - 4);
		Assert.Equal(string.Empty, C.ItemSlot);

		NextTurn();
		Clear(M);
		// The third cell is free, and the second is free once the monster is cleared.
		Cell To = Along(i, 2);
		UseFromSlot("TeleportScroll");
		TapOn(To);
		Assert.Same(To, Hero.CurrentCell);
		Assert.Equal("Dungeon", View());
		Assert.Equal(string.Empty, C.ItemSlot);

		// A found scroll put back from the targeting view flies back to be offered again.
		C.ItemQueue.Enqueue("Consumable:TeleportScroll");
		// A queued find is offered after two frames.
		Program.Run("frames 2");
		Program.Run("tap Command-Use");
		// Backing out of targeting puts the scroll back, and it is offered again after it flies
		// back.
		Program.Run("tap Command-Back");
		Program.Run("frames 60");
		Assert.Equal("UseItem", View());
	}

	[Fact]
	public void TheIdentityCrisisPotionSwapsTheAbilitySlotsForOtherClassesOnes()
	{
		Enter();
		UseFromSlot("IdentityCrisisPotion");
		Assert.Equal("Dungeon", View());
		BaseAdventuringAbility[] Slots = C.PlayerClass._Abilites;
		// Slot 0 keeps the basic melee ability.
		Assert.Equal("BaseMeleeAbility", Slots[0].GetType().Name);
		Assert.All(Slots.Skip(1), A => Assert.Matches("^Class(Archer|Thief|Warrior|Wizard|Vampire)", A.GetType().Name));
		// Slot 4 holds an ultimate.
		Assert.True(Slots[4].bUltimate);
		// Slots 1 to 3 hold three different non-ultimate types.
		Assert.Equal(3, Slots.Skip(1).Take(3).Select(A => A.GetType()).Distinct().Count(X => !((BaseAdventuringAbility)Activator.CreateInstance(X)).bUltimate));
		string Shown = Program.Run("show");
		foreach (BaseAdventuringAbility A in Slots.Skip(1))
		{
			// Every swapped ability gets its own HUD button.
			Assert.Contains("button Command-Ability_" + A.GetCommand(), Shown);
		}
	}

	static bool Free(int i, int Length)
	{
		// True when all Length cells towards side i exist, are walkable and are empty.
		return Enumerable.Range(1, Length).All(n => Along(i, n) != null && Along(i, n).IsWalkable() && Along(i, n).IsReallyEmpty());
	}

	[Fact]
	public void EquipmentPickedBeforeTheRunActsInIt()
	{
		// The many-headed fork throws the Pitch Fork all four ways; the vial makes the potion carried in last two uses;
		// the blinking cloak takes the hero away from a blow.
		Enter("Farmer", "Pitchfork_Manyheads", "Armor_Blinking", "Accessory_AlchemistsVial", "HealthPotion");
		Assert.True(Hero.HasPart("WeaponmodManyheads") && Hero.HasPart("AccessorymodAlchemistsVial"));
		// The first two sides with two free cells each hold a monster two away.
		int[] Sides = Enumerable.Range(0, 4).Where(d => Free(d, 2)).Take(2).ToArray();
		Actor A = Put(Sides[0], 2);
		Actor B = Put(Sides[1], 2);
		// The hook is thrown only towards Sides[0], yet the monster on Sides[1] is hit as well.
		Program.Run("tap Command-Ability_FarmerHook");
		Program.Run("key " + Keys[Sides[0]]);
		Program.Run("frames 30");
		Assert.InRange(Health(A), 8, 10);
		Assert.InRange(Health(B), 8, 10);

		Cell Struck = Hero.CurrentCell;
		Hero.GetPart<Combat>().Health = 3;
		// Setting the hero's health moves the hero at once, before any frame runs.
		Assert.NotSame(Struck, Hero.CurrentCell);
		Program.Run("frames 30");
		Program.Run("tap Command-UseItem");
		Program.Run("tap Command-Use");
		Assert.Equal(10, Health(Hero));
		// With the vial the potion stays in the slot after one use, with one sip left.
		Assert.Equal("HealthPotion", C.ItemSlot);
		Assert.Contains("text \"Health Potion (1 sips)\"", Program.Run("show"));
		Assert.Equal(1, Rules.GetConsumableCount("HealthPotion"));
		Program.Run("tap Command-UseItem");
		Program.Run("tap Command-Use");
		// The second use empties the slot.
		Assert.Equal(string.Empty, C.ItemSlot);
		// Used up, the potion is gone from the town's stock.
		Assert.Equal(0, Rules.GetConsumableCount("HealthPotion"));
	}

	[Fact]
	public void AFreezingWeaponFreezesWhatThePitchForkHits()
	{
		Enter("Farmer", "Pitchfork_Freezing");
		int i = FreeLine(3);
		Actor M = Put(i, 3);
		// The hook aimed at the monster three cells away freezes it.
		UseAbility("FarmerHook", i);
		Assert.True(M.HasEffect("Frozen"));
		Assert.Equal("Freezes your pitchfork's targets.", Rules.GetItemDescription("Pitchfork_Freezing"));
	}

	// The twenty abilities of the other classes, each put in a slot as the Identity Crisis potion puts them and used
	// from its button.

	[Fact]
	public void TheArchersAbilitiesShootRollPierceAndSeek()
	{
		Enter();
		Slot("ClassArcherAbilityShootArrow", "ClassArcherAbilityRoll", "ClassArcherAbilityPiercingShot", "ClassArcherAbilityMagicArrow");
		int i = FreeLine(3);
		Actor A = Put(i, 3);
		// Stamina drops from full to 4 after a shot at three cells.
		UseAbility("ShootArrow", i);
		Assert.InRange(Health(A), 8, 10);
		Assert.Equal(4, C.Stamina);

		NextTurn();
		Clear(A);
		A = Put(i, 2);
		Actor B = Put(i, 3);
		Program.Run("tap Command-Ability_PiercingShot");
		// Piercing shot is aimed in the targeting view and hits the monsters at both two and three
		// cells.
		Program.Run("key " + Keys[i]);
		Program.Run("key Return");
		Program.Run("frames 30");
		Assert.InRange(Health(A), 8, 10);
		Assert.InRange(Health(B), 8, 10);
		Assert.Equal(3, C.Stamina);

		NextTurn();
		Program.Run("tap Command-Ability_MagicArrow");
		// Magic arrow is aimed by tapping a monster, and both monsters are hit.
		TapOn(B.CurrentCell);
		Program.Run("frames 30");
		Assert.InRange(Health(A), 4, 8);
		Assert.InRange(Health(B), 4, 8);
		Assert.Equal(2, C.Stamina);

		NextTurn();
		Clear(A, B);
		Cell From = Hero.CurrentCell;
		// The roll carries the hero two cells towards side i.
		UseAbility("ArcherRoll", i);
		Assert.Same(From.GetCellFromDirection(Directions[i], 2), Hero.CurrentCell);
		Assert.Equal(4, C.Stamina);
	}

	[Fact]
	public void TheThiefsAbilitiesJukeHideSetATrapAndBackstab()
	{
		Enter();
		Slot("ClassThiefAbilityJuke", "ClassThiefAbilityHideInShadows", "ClassThiefAbilityFireTrap", "ClassThiefAbilityBackstab");
		int i = FreeLine(3);
		// The monster is adjacent, so the juke carries the hero past it to the second cell.
		Actor A = Put(i, 1);
		Cell Behind = Along(i, 2);
		UseAbility("Juke", i);
		Assert.Same(Behind, Hero.CurrentCell);
		Assert.Equal(4, C.Stamina);

		NextTurn();
		Clear(A);
		// Hiding needs no direction.
		Program.Run("tap Command-Ability_HideInShadows");
		Assert.True(Hero.HasEffect("Hidden"));
		Assert.Equal(3, C.Stamina);

		NextTurn();
		i = FreeLine(2);
		// The trap is left on the first cell towards side i.
		UseAbility("FireTrap", i);
		Assert.NotNull(Along(i, 1).GetActorWithBlueprint("FireTrap"));
		Assert.Equal(3, C.Stamina);

		NextTurn();
		int j = FreeSide();
		// The boss is adjacent; backstab leaves one of three results.
		A = Put(j, 1, "TreeBoss_EASY");
		UseAbility("Backstab", j);
		Assert.Contains(Health(A), new[] { 30 - 6, 30 - 9, 30 - 12 });
		Assert.Equal(2, C.Stamina);
	}

	[Fact]
	public void TheWarriorsAbilitiesChargeCleaveRaiseAShieldAndSpin()
	{
		Enter();
		Slot("ClassWarriorCharge", "ClassWarriorActivatedCleave", "ClassWarriorShieldWall", "ClassWarriorDervish");
		int i = FreeLine(4);
		Actor A = Put(i, 4, "Yeti");
		UseAbility("Charge", i);
		// The charge stops on the cell in front of the yeti, facing the hero.
		Assert.Same(A.CurrentCell.GetCellFromDirection(Rules.GetOppositeDirection(Directions[i])), Hero.CurrentCell);
		Assert.InRange(Health(A), 14, 16);
		Assert.Equal(4, C.Stamina);

		NextTurn();
		// The second monster goes on any free cell next to the hero, so cleave aimed at the yeti
		// also reaches it.
		Actor B = Hero.CurrentCell.GetAdjacentCells().Where(X => X.IsWalkable() && X.IsReallyEmpty()).First().AddActor("MushroomGuy_SAVAGE");
		int HealthA = Health(A);
		UseAbility("Cleave", i);
		Assert.InRange(HealthA - Health(A), 2, 4);
		Assert.InRange(Health(B), 8, 10);
		Assert.Equal(3, C.Stamina);

		NextTurn();
		HealthA = Health(A);
		int HealthB = Health(B);
		// Dervish needs no direction and hits both neighbours.
		Program.Run("tap Command-Ability_Dervish");
		Program.Run("frames 30");
		Assert.InRange(HealthA - Health(A), 4, 8);
		Assert.InRange(HealthB - Health(B), 4, 8);
		Assert.Equal(2, C.Stamina);

		NextTurn();
		Program.Run("tap Command-Ability_ShieldWall");
		Assert.True(Hero.HasEffect("Shielded"));
		int Hp = Health(Hero);
		Program.Run("frames 40");
		// Under the shield the hero loses no health over 40 frames.
		Assert.Equal(Hp, Health(Hero));
	}

	[Fact]
	public void TheWizardsAbilitiesStrikeTeleportSummonAndBurn()
	{
		Enter();
		Slot("ClassWizardMagicMissile", "ClassWizardTeleport", "ClassWizardSummonYeti", "ClassWizardFireball");
		int i = FreeLine(4);
		Actor A = Put(i, 4);
		Program.Run("tap Command-Ability_MagicMissile");
		// Magic missile is aimed by tapping the monster four cells away.
		TapOn(A.CurrentCell);
		Program.Run("frames 30");
		Assert.InRange(Health(A), 8, 10);
		Assert.Equal(4, C.Stamina);

		NextTurn();
		Actor B = Put(i, 2);
		Program.Run("tap Command-Ability_Fireball");
		// The fireball aimed at the third cell hits both the monster at two and the one at four.
		TapOn(Along(i, 3));
		Program.Run("frames 30");
		Assert.True(Health(A) < 10 && Health(B) < 12);
		Assert.Equal(2, C.Stamina);

		NextTurn();
		Clear(A, B);
		Program.Run("tap Command-Ability_SummonYeti");
		// The summoned yeti lands on a cell next to the hero and is not hostile.
		Actor Yeti = Hero.CurrentCell.GetAdjacentCells().Select(X => X.GetActorWithBlueprint("Yeti")).First(Y => Y != null);
		Assert.False(Yeti.IsHostile());
		Assert.Equal(2, C.Stamina);

		NextTurn();
		Cell To = Along(i, 3);
		Program.Run("tap Command-Ability_WizardTeleport");
		// Teleport moves the hero to the tapped cell.
		TapOn(To);
		Assert.Same(To, Hero.CurrentCell);
		Assert.Equal(3, C.Stamina);
	}

	[Fact]
	public void TheVampiresAbilitiesDrainSpinEnthrallAndBehead()
	{
		Enter();
		Slot("ClassVampireAbilityDrainLife", "ClassVampireAbilityCapeSpin", "ClassVampireAbilityEnthrall", "ClassVampireAbilityDecapitate");
		int i = FreeLine(3);
		Actor A = Put(i, 3);
		Hero.GetPart<Combat>().Health = 5;
		Program.Run("tap Command-Ability_DrainLife");
		TapOn(A.CurrentCell);
		Program.Run("frames 30");
		Assert.InRange(Health(A), 8, 10);
		// Draining life raises the hero from 5 to 8.
		Assert.Equal(8, Health(Hero));
		Assert.Equal(3, C.Stamina);

		NextTurn();
		Program.Run("tap Command-Ability_Enthrall");
		TapOn(A.CurrentCell);
		// Enthrall is aimed by a tap and leaves an effect on the target.
		Assert.True(A.HasEffect("Enthralled"));
		Assert.Equal(3, C.Stamina);

		NextTurn();
		Clear(A);
		A = Put(i, 1);
		// Frozen, it stays where it is thrown.
		A.ApplyEffect(new Frozen(3));
		// Cape spin throws the adjacent monster one cell further, to the second cell.
		Program.Run("tap Command-Ability_CapeSpin");
		Program.Run("frames 30");
		Assert.Same(Along(i, 2), A.CurrentCell);
		Assert.InRange(Health(A), 8, 10);
		Assert.Equal(4, C.Stamina);

		NextTurn();
		Clear(A);
		A = Put(i, 1);
		// Decapitate kills the adjacent monster outright.
		UseAbility("Decapitate", i);
		Assert.True(A.Dead);
		Assert.Equal(2, C.Stamina);
	}
}
