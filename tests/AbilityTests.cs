/*
 * Uses each Farmer ability the way a player would, through the text commands the host types (taps,
 * keys, frame counts, show dumps), and reads back stamina, health, the hero's cell and the current
 * view. Enemies are placed along a free line, chosen by direction index, through the statically
 * imported DungeonTests helpers. "key Period" followed by frames lets time run between uses.
 */
using System.Linq;
using QualeVel;
using QualeVel.Parts;
using UnityEngine;
using Xunit;
using static DungeonTests;

/// <summary>The Farmer's six abilities (issue 8), each used from its button on the dungeon's HUD.</summary>
public class AbilityTests
{
	[Fact]
	public void PitchForkHitsTheFirstEnemyInTheChosenDirectionAndIsRefusedWithNoEnemyOrStamina()
	{
		AdventureController C = Enter();
		int i = FreeLine(3);
		Actor M = Along(i, 3).AddActor("MushroomGuy");
		Cell At = Hero.CurrentCell;
		UseAbility("FarmerHook", i);
		// Damage is rolled, so the hit is checked as a range of health left. The hero keeps its
		// cell, so the hook strikes from where it stands.
		Assert.InRange(Health(M), 2, 4);
		Assert.Equal(4, C.Stamina);
		Assert.Same(At, Hero.CurrentCell);
		Assert.False(C.PlayerClass.AbilitiesByCommand["FarmerHook"].IsSelected);

		// Nothing to hit that way: the throw is refused and costs nothing.
		Program.Run("key Period");
		Program.Run("frames 30");
		// Picks the first other direction whose six cells ahead hold no combat object. First
		// throws if there is no such direction, which fails the test instead of testing a blocked
		// throw.
		int j = Enumerable.Range(0, 4).First(d => d != i && Enumerable.Range(1, 6).All(n => Along(d, n).CombatObject == null));
		UseAbility("FarmerHook", j, 5);
		Assert.Contains("There's no enemy in that direction.", Program.Run("show"));
		Assert.Equal(4, C.Stamina);
		Assert.Same(At, Hero.CurrentCell);

		// Without the stamina the button does not select it.
		C.SelectDefaultMelee();
		C.Stamina = 0;
		Program.Run("tap Command-Ability_FarmerHook");
		Assert.False(C.PlayerClass.AbilitiesByCommand["FarmerHook"].IsSelected);
	}

	[Fact]
	public void PitchforkPokeStabsHarderForAStaminaStar()
	{
		AdventureController C = Enter("Farmer", Abilities: new[] { "UA_F_Pok" });
		Actor M;
		int i = Spawn("MushroomGuy_SAVAGE", out M);
		Program.Run("tap Command-Ability_PitchforkPoke");
		// The shown damage is 4..6, and a SAVAGE mushroom starts at 12 (as the Oxageddon test
		// counts), so 6..8 is left after the stab.
		Assert.Equal(4, C.GetDisplayLowerDamage());
		Assert.Equal(6, C.GetDisplayUpperDamage());
		Program.Run("key " + Keys[i]);
		Program.Run("frames 30");
		Assert.InRange(Health(M), 6, 8);
		Assert.Equal(4, C.Stamina);
	}

	[Fact]
	public void CornucopiaHealsToFullAndIsRefusedWithoutItsThreeStars()
	{
		AdventureController C = Enter("Farmer", Abilities: new[] { "UA_F_Cor" });
		Hero.GetPart<Combat>().Health = 3;
		Program.Run("tap Command-Ability_Cornucopia");
		Assert.Equal(10, Health(Hero));
		Assert.Equal(2, C.Stamina);

		Hero.GetPart<Combat>().Health = 3;
		Program.Run("key Period");
		Program.Run("frames 30");
		Program.Run("tap Command-Ability_Cornucopia");
		Assert.Equal(3, Health(Hero));
		Assert.Equal(2, C.Stamina);

		// Its bought upgrade (Horn of Plenty) adds 30 to the full health it heals to.
		Enter("Farmer", Abilities: new[] { "UA_F_Cor", "UA_F_Cor2" });
		Hero.GetPart<Combat>().Health = 3;
		Program.Run("tap Command-Ability_Cornucopia");
		// 3 health is healed to 40, which is the full 10 plus the upgrade's 30.
		Assert.Equal(40, Health(Hero));
	}

	[Fact]
	public void OxageddonBurnsTheLineChosenInTheTargetingView()
	{
		AdventureController C = Enter("Farmer", Abilities: new[] { "UA_F_Ox" });
		int i = FreeLine(2);
		Actor Near = Along(i, 1).AddActor("MushroomGuy_SAVAGE");
		Actor Far = Along(i, 2).AddActor("MushroomGuy_SAVAGE");
		Program.Run("tap Command-Ability_ClassFarmerOxageddon");
		Assert.Equal("TargetedAbility", View());
		Program.Run("key " + Keys[i]);
		Program.Run("key Return");
		Program.Run("frames 30");
		Assert.Equal("Dungeon", View());
		// Each one in the line is struck once.
		Assert.InRange(Health(Near), 12 - 6, 12 - 4);
		Assert.InRange(Health(Far), 12 - 6, 12 - 4);
		Assert.Equal(2, C.Stamina);

		// With stamina set to 2 and time run, the tap leaves the view on Dungeon, so no targeting
		// view is opened.
		C.Stamina = 2;
		Program.Run("key Period");
		Program.Run("frames 30");
		Program.Run("tap Command-Ability_ClassFarmerOxageddon");
		Assert.Equal("Dungeon", View());
	}

	[Fact]
	public void PumpkinBombIsPlantedAndGoesOffUnderAnEnemy()
	{
		AdventureController C = Enter("Farmer", Abilities: new[] { "UA_F_Pum" });
		int i = FreeLine(3);
		UseAbility("PumpkinBomb", i);
		Actor Bomb = Along(i, 1).GetActorWithBlueprint("PumpkinBomb");
		Assert.NotNull(Bomb);
		Assert.Equal(3, C.Stamina);

		// A second bomb on the same cell is refused.
		UseAbility("PumpkinBomb", i, 5);
		Assert.Contains("There's something blocking the way.", Program.Run("show"));
		Assert.Equal(3, C.Stamina);
		C.SelectDefaultMelee();

		Actor M = Along(i, 2).AddActor("MushroomGuy_SAVAGE");
		// Allows up to four turns for the bomb to go off under the mushroom placed past it. The
		// bound ends the loop, and the assertion after it reports a bomb that never went off.
		for (int n = 0; n < 4 && !Bomb.bDestroyed; n++)
		{
			Program.Run("key Period");
			Program.Run("frames 30");
		}
		Assert.True(Bomb.bDestroyed);
		Assert.True(Health(M) < 12);
	}

	[Fact]
	public void PumpkinThrowBlastsTheTappedSquareAndTheEnemiesAroundIt()
	{
		AdventureController C = Enter("Farmer", Abilities: new[] { "UA_F_PT" });
		int i = FreeLine(4);
		Actor A = Along(i, 2).AddActor("MushroomGuy_SAVAGE");
		Actor B = Along(i, 4).AddActor("MushroomGuy_SAVAGE");
		Actor Centre = Along(i, 3).AddActor("MushroomGuy_SAVAGE");
		Program.Run("tap Command-Ability_PumpkinThrow");
		Assert.Equal("TargetedAbility", View());
		// Tapping cell 3 hits it and its line neighbours at 2 and 4. From 12 health, each keeps
		// 8..10.
		TapOn(Along(i, 3));
		Program.Run("frames 60");
		Assert.Equal("Dungeon", View());
		Assert.InRange(Health(A), 8, 10);
		Assert.InRange(Health(B), 8, 10);
		Assert.InRange(Health(Centre), 8, 10);
		Assert.Equal(3, C.Stamina);
	}
}
