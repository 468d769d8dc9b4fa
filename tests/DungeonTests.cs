using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QualeVel;
using QualeVel.Parts;
using QualeVel.Particles;
using UnityEngine;
using Xunit;

/// <summary>The dungeon run (issue 7), set out on as the equipment screen's Start does and played with the host's commands.</summary>
public class DungeonTests
{
	public static readonly string[] Directions = { "N", "S", "E", "W" };
	public static readonly string[] Keys = { "UpArrow", "DownArrow", "RightArrow", "LeftArrow" };
	public static readonly string[] Compass = { "Command-North", "Command-South", "Command-East", "Command-West" };

	/// <summary>
	/// A fresh game in a new data folder, then a run as PickEquipmentView's Start sets out on it: the class and
	/// equipment picked, the dungeon from its first level, the town unloaded and the "Adventure" scene loaded.
	/// </summary>
	public static AdventureController Enter(string Class = "Farmer", string Weapon = null, string Armor = null, string Accessory = null, string Consumable = null, int Seed = 7, string[] Abilities = null, string Dungeon = "Woods1_Easy", int Level = 1)
	{
		Program.Start(HostTests.NewDataFolder());
		// Abilities owned as the shop leaves them when bought.
		foreach (string ID in Abilities ?? new string[0])
		{
			ClassManager.SetAbility(ID);
		}
		// The consumable carried in is one the town's stock holds.
		if (Consumable != null) Rules.AddConsumable(Consumable, 1);
		Rules._Rnd = new System.Random(Seed);
		Assembly Game = typeof(AdventureController).Assembly;
		Game.GetType("QualeVel.PickClassView").GetField("SelectedClass").SetValue(null, Class);
		Type Pick = Game.GetType("QualeVel.PickEquipmentView");
		Pick.GetField("Dungeon").SetValue(null, Dungeon);
		Pick.GetField("Weapon").SetValue(null, Weapon);
		Pick.GetField("Armor").SetValue(null, Armor);
		Pick.GetField("Accessory").SetValue(null, Accessory);
		Pick.GetField("Consumable").SetValue(null, Consumable);
		AdventureController._CurrentDungeon = Dungeon;
		AdventureController._CurrentLevel = Level;
		TownController.Instance.bStarted = false;
		TownController.Instance.Unload();
		Application.LoadLevel("Adventure");
		Program.Run("frames 60");
		return AdventureController.Controller;
	}

	public static Actor Hero { get { return AdventureController.Controller.Player; } }

	public static int Health(Actor A) { return A.GetPart<Combat>().Health; }

	/// <summary>The first of N, S, E, W whose cell next to the hero is free floor.</summary>
	public static int FreeSide()
	{
		for (int i = 0; i < 4; i++)
		{
			Cell C = Hero.CurrentCell.GetCellFromDirection(Directions[i]);
			if (C != null && C.IsWalkable() && C.IsReallyEmpty()) return i;
		}
		throw new Exception("the hero is walled in");
	}

	/// <summary>The first of N, S, E, W along which the hero has Length free floor cells.</summary>
	public static int FreeLine(int Length)
	{
		for (int i = 0; i < 4; i++)
		{
			Cell C = Hero.CurrentCell;
			int n = 0;
			while (n < Length && (C = C.GetCellFromDirection(Directions[i])) != null && C.IsWalkable() && C.IsReallyEmpty()) n++;
			if (n == Length) return i;
		}
		throw new Exception("no free line of " + Length);
	}

	/// <summary>The cell Distance steps from the hero towards side i.</summary>
	public static Cell Along(int i, int Distance)
	{
		return Hero.CurrentCell.GetCellFromDirection(Directions[i], Distance);
	}

	/// <summary>The host's tap on a map cell: its screen point through the map camera.</summary>
	public static string TapOn(Cell C)
	{
		Vector3 S = AdventureController.Controller.MapCamera.WorldToScreenPoint(C.Center);
		return Program.Run("tap " + S.x.ToString("0") + " " + S.y.ToString("0"));
	}

	/// <summary>A new actor of the blueprint on a free cell beside the hero; its side.</summary>
	public static int Spawn(string Blueprint, out Actor A)
	{
		int i = FreeSide();
		A = Hero.CurrentCell.GetCellFromDirection(Directions[i]).AddActor(Blueprint);
		return i;
	}

	/// <summary>Taps (or keys) towards side i until the actor is dead; how many bumps it took.</summary>
	public static int BumpUntilDead(Actor A, int i, bool bTap = true)
	{
		int n = 0;
		while (!A.Dead && n < 20)
		{
			Program.Run(bTap ? "tap " + Compass[i] : "key " + Keys[i]);
			Program.Run("frames 30");
			n++;
		}
		Assert.True(A.Dead);
		return n;
	}

	public static string View() { return ViewManager.Manager.CurrentView.ViewID; }

	/// <summary>Taps the ability's button, then the arrow key of direction i, and lets Frames frames pass.</summary>
	public static void UseAbility(string Command, int i, int Frames = 30)
	{
		Program.Run("tap Command-Ability_" + Command);
		Program.Run("key " + Keys[i]);
		Program.Run("frames " + Frames);
	}

	/// <summary>Runs frames while a found item is being offered, keeping each one.</summary>
	public static void KeepFound()
	{
		for (int i = 0; i < 20; i++)
		{
			Program.Run(View() == "UseItem" ? "tap Command-Keep" : "frames 10");
		}
	}

	static HashSet<Cell> VisibleCells()
	{
		return new HashSet<Cell>(AdventureController.Controller.CurrentMap.AllCells.Where(C => C.Visible));
	}

	[Fact]
	public void EnteringBuildsTheLevelShowsTheHeroAndTheFogLiftsAsTheHeroMoves()
	{
		AdventureController C = Enter();
		string Shown = Program.Run("show");
		Assert.Contains("scene Adventure, view Dungeon", Shown);
		Assert.Contains("sprite Spriter,blockhead/idle @512,384", Shown);
		Assert.Contains("text \"Woods I - 1/2\"", Shown);
		Assert.Contains("button Command-North @832,272", Shown);
		Assert.Contains("button Command-Ability_FarmerHook", Shown);
		Assert.Contains("sprite DungeonAtlas1,tile_ground_grass", Shown);

		Cell Far = C.CurrentMap.AllCells.First(X => X.IsWalkable() && X.DistanceTo(Hero.CurrentCell) > AdventureController.Visibility + 2);
		Assert.False(Far.Visible);
		Assert.True(Hero.CurrentCell.Visible);
		HashSet<Cell> Before = VisibleCells();
		Cell From = Hero.CurrentCell;
		// Towards the far cell, a key a step, until something new comes into sight.
		for (int n = 0; n < 15 && VisibleCells().All(Before.Contains); n++)
		{
			FindPath Path = new FindPath();
			Path.PerformPathfind2(C.CurrentMap, Hero.CurrentCell.x, Hero.CurrentCell.y, Far.x, Far.y, Hero, false);
			Program.Run("key " + Keys[Array.IndexOf(Directions, Path.Directions[0])]);
			Program.Run("frames 20");
		}
		Assert.NotEqual(From, Hero.CurrentCell);
		Assert.Contains(VisibleCells(), X => !Before.Contains(X));
	}

	[Fact]
	public void BumpingAMonsterKillsItForXPAndGoldWhileItHitsBack()
	{
		AdventureController C = Enter();
		Cell From = Hero.CurrentCell;
		int Side = FreeSide();
		Cell To = From.GetCellFromDirection(Directions[Side]);
		Assert.Contains(Hero, From.GetActorWithPart("Combat"));
		Assert.DoesNotContain(Hero, To.GetObjectsWithPart("Combat"));
		Program.Run("tap " + Compass[Side]);
		Program.Run("frames 20");
		Assert.Equal(To, Hero.CurrentCell);
		// A cell's part queries follow the actors that leave and enter it.
		Assert.DoesNotContain(Hero, From.GetActorWithPart("Combat"));
		Assert.Contains(Hero, To.GetObjectsWithPart("Combat"));

		int Gold = Rules.GetResource("Gold");
		Actor Monster;
		int i = Spawn("MushroomGuy", out Monster);
		Program.Run("key " + Keys[i]);
		Program.Run("frames 30");
		Assert.InRange(Health(Monster), 2, 4);
		Assert.True(Health(Hero) < 10);
		BumpUntilDead(Monster, i, false);
		Program.Run("frames 60");
		Assert.Equal(5, C.XP);
		Assert.Equal(Gold + 1, Rules.GetResource("Gold"));
		Assert.Null(Hero.CurrentCell.GetCellFromDirection(Directions[i]).CombatObject);
	}

	[Fact]
	public void EachOfAPoolfulOfCoinsInFlightPaysOut()
	{
		Enter();
		int Gold = Rules.GetResource("Gold");
		for (int n = 0; n < 300; n++)
		{
			ParticleManager.AddSpliner("TownUIAtlas1,icon_coin", Hero.pPhysics.Position, Hero.pPhysics.Position, 1f, null);
		}
		Program.Run("frames 60");
		Assert.Equal(Gold + 300, Rules.GetResource("Gold"));
	}

	[Fact]
	public void TheHerosDeathEndsTheRunOnTheLoseScreen()
	{
		Enter();
		Actor Monster;
		Spawn("GoatfolkMauler_EASY", out Monster);
		Hero.GetPart<Combat>().Health = 1;
		Program.Run("key Period");
		Program.Run("frames 150");
		Assert.True(Hero.Dead);
		string Shown = Program.Run("show");
		Assert.Contains("view DungeonComplete", Shown);
		Assert.Contains("text \"You died.\"", Shown);
		Assert.Contains("button Command-TryAgain", Shown);
	}

	[Fact]
	public void TheStairsLeadOnAndTheLastLevelsBossOpensTheWayToTheWinScreen()
	{
		AdventureController C = Enter();
		Actor Stairs;
		int i = Spawn("Stairs", out Stairs);
		Program.Run("tap " + Compass[i]);
		Program.Run("frames 60");
		Assert.Equal(2, AdventureController._CurrentLevel);
		Assert.Contains("text \"Woods I - 2/2\"", Program.Run("show"));

		int Jewels = Rules.GetResource("Jewel");
		Actor Boss;
		i = Spawn("TreeBoss_EASY", out Boss);
		Boss.GetPart<Combat>().Health = 1;
		Program.Run("tap " + Compass[i]);
		Program.Run("frames 60");
		Assert.True(Boss.Dead);
		Cell Beside = Hero.CurrentCell.GetCellFromDirection(Directions[i]);
		Assert.True(Beside.HasChest());
		KeepFound();
		// The chest opens on a bump and leaves the exit door; walking through it wins.
		Program.Run("tap " + Compass[i]);
		KeepFound();
		Assert.NotNull(Beside.GetActorWithBlueprint("ExitDoor"));
		Program.Run("tap " + Compass[i]);
		Program.Run("frames 90");
		string Shown = Program.Run("show");
		Assert.Contains("view DungeonComplete", Shown);
		Assert.Contains("text \"You defeated the dungeon!\"", Shown);
		Assert.Contains("text \"New villager: Bertha\"", Shown);
		// A first win's boss chest gives a piece of the dungeon's loot tier.
		Assert.Matches("text \"(Flaming Pitchfork|Alchemist's Vial)\"", Shown);
		Assert.Contains("text \"Jewels: 1\\n1 for beating Woods I\"", Shown);
		Assert.Equal(Jewels + 1, Rules.GetResource("Jewel"));
		Assert.True(Rules.WonDungeon("Woods1_Easy"));
	}

	[Fact]
	public void TheWinScreenShowsTheGoldTheAwardsGive()
	{
		Enter(Dungeon: "Woods1_Hard");
		Actor Door;
		int i = Spawn("ExitDoor", out Door);
		Program.Run("tap " + Compass[i]);
		Program.Run("frames 90");
		// A first win on Hard: its achievement gives 500 gold.
		Assert.Contains("text \"Gold: 500\"", Program.Run("show"));
	}

	[Fact]
	public void FleeingFromTheOptionsScreenEndsOnTheFleeScreen()
	{
		Enter();
		Program.Run("tap Command-Options");
		Assert.Contains("view System", Program.Run("show"));
		Program.Run("tap Command-Flee");
		string Shown = Program.Run("show");
		Assert.Contains("view DungeonComplete", Shown);
		Assert.Contains("text \"You fled the dungeon.\"", Shown);
		Assert.Equal(1, Rules.GetPrefInt("N_Fled", 0));
	}

	[Fact]
	public void ReturnKeepsTheGoldInTownAndTryAgainStartsOverWithTheStartingEquipment()
	{
		AdventureController C = Enter("Farmer", "Pitchfork_Flaming", null, null, "HealthPotion");
		Actor Monster;
		int i = Spawn("MushroomGuy", out Monster);
		Monster.GetPart<Combat>().Health = 1;
		Program.Run("tap " + Compass[i]);
		Program.Run("frames 60");
		// The potion is used up; the stock holds a second for the next try.
		Rules.AddConsumable("HealthPotion", 1);
		C.ItemSlot = string.Empty;
		Program.Run("tap Command-Options");
		Program.Run("tap Command-Flee");
		Program.Run("tap Command-TryAgain");
		Program.Run("frames 60");
		Assert.NotSame(C, AdventureController.Controller);
		Assert.Equal(1, AdventureController._CurrentLevel);
		Assert.Equal("HealthPotion", AdventureController.Controller.ItemSlot);
		Assert.True(Hero.HasPart("WeaponmodFlaming"));
		Assert.Equal(0, AdventureController.Controller.XP);
		Assert.Contains("view Dungeon", Program.Run("show"));

		Program.Run("tap Command-Options");
		Program.Run("tap Command-Flee");
		Program.Run("tap Command-Return");
		Program.Run("frames 5");
		string Shown = Program.Run("show");
		Assert.Contains("scene Town, view Town", Shown);
		Assert.Equal(1, Rules.GetResource("Gold"));
		Assert.Contains("text \"1\" @120,716", Shown);
		Assert.Null(AdventureController.OriginalWeapon);
	}

	[Fact]
	public void TheMonstersWaitWhileAnotherScreenIsOpen()
	{
		Enter();
		Actor Monster;
		Spawn("MushroomGuy", out Monster);
		Program.Run("tap Command-Options");
		Program.Run("key Period");
		Program.Run("frames 90");
		Assert.Equal(10, Health(Hero));
		Program.Run("tap Command-Back");
		Assert.Contains("view Dungeon", Program.Run("show"));
		Program.Run("key Period");
		Program.Run("frames 60");
		Assert.InRange(Health(Hero), 8, 9);
	}
}
