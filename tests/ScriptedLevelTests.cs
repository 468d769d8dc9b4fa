/*
 * These tests play the scripted levels through their stages with taps and waits. Every check
 * targets something visible: the script part on the hero, the chat text in the show output, cell
 * coordinates, or prefs. The slime-ambush test opens its level from the world map and steers the
 * hero by hand toward each slime in turn. The other two tests enter their levels directly.
 */
using System.Linq;
using QualeVel;
using QualeVel.Parts;
using Xunit;

/// <summary>The scripted levels (the second and third tutorials, the council's moot) played through their stages.</summary>
public class ScriptedLevelTests
{
	/// <summary>
	/// This command advances the open chat by one line. Several of these are issued where a
	/// dialogue has more than one line.
	/// </summary>
	const string NextLine = "tap TapCommand{nopunch}-TapChatDialog";

	static void Walk(string Direction, int Steps)
	{
		for (int i = 0; i < Steps; i++) DungeonRun.Do("tap Command-" + Direction);
	}

	[Fact]
	public void TheSlimeAmbushMakesTheHeroWaitThenFight()
	{
		// From the world map's marker, as a player opens it (no crow's fright or rage left from another test).
		Brain.Scary = 0;
		Brain.Rage = 0;
		Program.Start(HostTests.NewDataFolder());
		Program.Run("frames 30");
		// The commands run in order: open the world map, choose the tutorial, pick the Farmer
		// class, then start.
		foreach (string Command in new[] { "tap Command-Worldmap", "tap Command-SelectDungeon:Tutorial2", "tap Command-PickClass:Farmer", "tap Command-Start" }) Program.Run(Command);
		Assert.Contains("The Meadow - 1/1", DungeonRun.Do("frames 60"));
		Tutorial2Manager Script = DungeonRun.Hero.GetPart<Tutorial2Manager>();
		Assert.Equal("TutorialSlime", Script.Slime1.Blueprint);
		Assert.Equal("TutorialExitDoor", Script.Door.Blueprint);

		Walk("North", 7);
		Assert.Contains("Slimes! They were hiding", Program.Run("show"));
		DungeonRun.Do(NextLine, NextLine);
		Cell Ambush = DungeonRun.Hero.CurrentCell;
		Assert.Equal(6, Ambush.x);
		Assert.Equal(11, Ambush.y);
		// The vision radius of the fourth slime is pinned to 9.
		Assert.Equal(9, Script.Slime4.GetPart<Brain>().VisionRadius);

		// Every move is refused until the hero waits a turn.
		DungeonRun.Do("tap Command-North");
		Assert.Same(Ambush, DungeonRun.Hero.CurrentCell);
		Assert.Contains("Good. Now", DungeonRun.Do("tap Command-Wait"));
		DungeonRun.Do(NextLine);

		// The hero goes for the nearest slime, a step a turn, and strikes it.
		for (int n = 0; n < 60 && DungeonRun.Count("TutorialSlime") > 0; n++)
		{
			DungeonRun.Settle(1);
			Cell Here = DungeonRun.Hero.CurrentCell;
			Cell Slime = DungeonRun.Map.GetActors("TutorialSlime").Select(A => A.CurrentCell).OrderBy(C => System.Math.Abs(C.x - Here.x) + System.Math.Abs(C.y - Here.y)).First();
			int dx = Slime.x - Here.x, dy = Slime.y - Here.y;
			DungeonRun.Do("tap Command-" + (System.Math.Abs(dx) > System.Math.Abs(dy) ? (dx > 0 ? "East" : "West") : (dy > 0 ? "North" : "South")));
		}
		Assert.Equal(0, DungeonRun.Count("TutorialSlime"));
		DungeonRun.Settle();

		Cell Door = Script.Door.CurrentCell;
		// The hero walks to the door's row first, then east to its column. If the door lay to the
		// west, the East count would be negative and Walk would take no step.
		Walk(DungeonRun.Hero.CurrentCell.y < Door.y ? "North" : "South", System.Math.Abs(Door.y - DungeonRun.Hero.CurrentCell.y));
		Walk("East", Door.x - DungeonRun.Hero.CurrentCell.x);
		string Shown = DungeonRun.Do("frames 150");
		Assert.Contains("view DungeonComplete", Shown);
		Assert.True(Rules.WonDungeon("Tutorial2_Easy"));
	}

	[Fact]
	public void TheLookingGlassTutorialPointsAtTheLookButtonOnce()
	{
		// The pref is reset so that the tutorial chat plays even if an earlier test completed it.
		Rules.SetPrefInt("Tutorial3Complete", 0);
		DungeonRun.Enter("Tutorial3_Easy");
		// The hero's second turn opens the chat.
		Assert.Contains("view Dungeon", Program.Run("show"));
		Assert.Contains("Something is moving", DungeonRun.Do("tap Command-Wait"));
		string Shown = DungeonRun.Do(NextLine);
		Assert.Contains("Use the looking", Shown);
		Assert.Contains("sprite AdventureUIAtlas1,tutorial_arrow @832,664", Shown);

		Shown = DungeonRun.Do(NextLine);
		Assert.Contains("view Dungeon", Shown);
		Assert.DoesNotContain("tutorial_arrow", Shown);
		// The pref is set once the second line is passed, and the later waits must not open the
		// chat again.
		Assert.Equal(1, Rules.GetPrefInt("Tutorial3Complete", 0));
		Assert.DoesNotContain("view Chat", DungeonRun.Do("tap Command-Wait", "tap Command-Wait"));
	}

	[Fact]
	public void TheCouncilsMootUnmasksSproggiAndWakesTheTree()
	{
		DungeonRun.Enter("CouncilMoot_Easy");
		SurmaSequenceManager Script = DungeonRun.Hero.GetPart<SurmaSequenceManager>();
		Walk("North", 5);
		// Five steps north leave the script at Start, and the sixth step triggers it.
		Assert.Equal(SurmaSequenceStage.Start, Script.Stage);
		Assert.Contains("Halt, farmer", DungeonRun.Do("tap Command-North"));
		Assert.Equal(SurmaSequenceStage.Triggered, Script.Stage);

		string Shown = DungeonRun.Do(NextLine, NextLine);
		Assert.Contains("Sproggi's mushroom costume falls off!", Shown);
		Assert.NotNull(DungeonRun.Map.FindObject("Sproggi"));
		Assert.Null(DungeonRun.Map.FindObject("FrozenSurma"));
		Assert.Contains("Sproggi:", DungeonRun.Do("frames 70"));

		DungeonRun.Do(NextLine, NextLine, NextLine, NextLine, NextLine);
		Assert.Null(DungeonRun.Map.FindObject("Sproggi"));
		Assert.Null(DungeonRun.Map.FindObject("MushroomElder1"));
		Actor Tree = DungeonRun.Map.FindObject("TreeBoss_HARD");
		// North raises y, as in the slime test, so the tree stands three cells south of the hero.
		Assert.Equal(DungeonRun.Hero.CurrentCell.y - 3, Tree.CurrentCell.y);

		// Both the cap and the current health are raised so that the hero outlasts the boss fight
		// run by FightAndLeave.
		DungeonRun.Hero.GetPart<Combat>()._MaxHealth = 1000;
		DungeonRun.Hero.GetPart<Combat>().Health = 1000;
		Assert.Contains("You defeated the dungeon!", BossTests.FightAndLeave("TreeBoss"));
	}
}
