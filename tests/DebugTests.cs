/*
 * Drives the debug screens with tap commands, either in one RunProgram call split on the view
 * header or step by step with Program.Run, then checks shown text, PlayerPrefs and Rules. Opening
 * a debug screen also opens the console, and DebugConsole.IsOpen is static, so tests close it at
 * their start and end. EnterDungeon and OpenAdventureDebug set up the dungeon side, and the town
 * side reuses AchievementTests.OpenTownDebug.
 */
using System.IO;
using System.Linq;
using QualeVel;
using UnityEngine;
using Xunit;

/// <summary>The debug screens, the hidden console and the key shop.</summary>
public class DebugTests
{
	/// <summary>
	/// Gathers a command list into an array so it can be passed to Concat.
	/// </summary>
	static string[] Then(params string[] commands) { return commands; }

	[Fact]
	public void EachTownDebugCommandDoesWhatItSays()
	{
		string data = HostTests.NewDataFolder();
		// Buttons whose names hold a space are tapped where they are drawn: Add Resources 512,384, Zero Resources
		// 512,524, Class Unlock 162,384, Dungeon Unlock 162,664, Add Items 162,524, Advance Node 162,244.
		string[] shown = HostTests.RunProgram(data, AchievementTests.OpenTownDebug.Concat(Then(
			"show", "tap 512 384", "show", "tap Command-OK", "tap 162 384", "show", "tap Command-OK", "tap 162 664", "show",
			"tap Command-OK", "tap 162 524", "show", "tap Command-OK", "tap 162 244", "show", "tap Command-OK",
			"tap Command-Debug", "show", "tap Command-Back", "frames 40", "show"))
			.Concat(AchievementTests.OpenTownDebug).Concat(Then(
			"tap 512 524", "show", "tap Command-OK", "tap Command-ItemReset", "tap Command-UnlockReset", "tap Command-WinAllNormal",
			"show", "tap Command-OK", "tap Command-Back", "show")).ToArray()).Split("scene Town, view ");
		Assert.StartsWith("TownDebug", shown[1]);
		Assert.Contains("FireCommand - VolumeUp", shown[1]);
		Assert.Contains("text \"Added a bunch of resource! \"", shown[2]);
		Assert.Contains("text \"All Classes and Powers unlocked! \"", shown[3]);
		Assert.Contains("text \"Unlocked dungeons! \"", shown[4]);
		Assert.Contains("text \"Added a bunch of items! \"", shown[5]);
		Assert.Contains("Soonest Resource Node Advanced!", shown[6]);
		Assert.StartsWith("TownDebug", shown[7]);
		Assert.DoesNotContain("FireCommand", shown[7]);
		Assert.StartsWith("Town\n", shown[8]);
		// After Add Resources the town shows 100000 and 10000. After Zero Resources, [11] shows 0
		// and no 10000.
		Assert.Contains("text \"100000\"", shown[8]);
		Assert.Contains("text \"10000\"", shown[8]);
		Assert.Contains("text \"Resources Zeroed! \"", shown[9]);
		Assert.Contains("text \"Won everything on easy! \"", shown[10]);
		Assert.StartsWith("Town\n", shown[11]);
		Assert.Contains("text \"0\"", shown[11]);
		Assert.DoesNotContain("text \"10000", shown[11]);

		// ItemReset and UnlockReset show no message, so their effect and the unlocks are read from
		// the prefs saved in the run's data folder.
		Application.persistentDataPath = data;
		Assert.Equal(1, PlayerPrefs.GetInt("U_Class_Warrior"));
		Assert.Equal(1, PlayerPrefs.GetInt("UA_T_Juk"));
		Assert.False(PlayerPrefs.HasKey("UA_F_Hok2"));
		Assert.True(PlayerPrefs.HasKey("DW_FARMER_HILLS3_EASY"));
		Assert.True(PlayerPrefs.HasKey("DW_ARCHER_HILLS3_EASY"));
		Assert.Equal(9999, PlayerPrefs.GetInt("TutorialStage"));
		Assert.Equal("", PlayerPrefs.GetString("ItemInventory"));
	}

	[Fact]
	public void BuildAllFinishesEveryBuildingSiteAtOnce()
	{
		Program.Start(HostTests.NewDataFolder());
		DebugConsole.IsOpen = false;
		// A site as the building shop leaves it (PlaceBuildingView): a plot with its construction end.
		TownCell at = StoryTests.MiddleCell();
		string site = TownController.Instance.BuildBuilding("Plot_Cottage", at.x, at.y, false, false);
		// A construction end five minutes ahead keeps the plot under construction, and it is drawn
		// with the construction sprite after two frames.
		Rules.SetBuildingConstructionEnd(site, System.DateTime.Now.AddMinutes(5));
		Program.Run("frames 2");
		Assert.Contains("TownBuildingAtlas1,construction", Program.Run("show"));

		foreach (string c in AchievementTests.OpenTownDebug) Program.Run(c);
		Program.Run("tap Command-BuildAll");
		Program.Run("tap Command-Back");
		string shown = Program.Run("show");
		Assert.Contains("TownBuildingAtlas1,cottage", shown);
		Assert.DoesNotContain("TownBuildingAtlas1,construction", shown);
		Actor cottage = TownController.Instance.FindBuilding("Cottage");
		Assert.Equal(at.x, cottage.CurrentCell.x);
		// The cottage stands on the chosen cell and is no longer being built.
		Assert.False(Rules.BuildingBeingBuilt(cottage.ID));
		DebugConsole.IsOpen = false;
	}

	[Fact]
	public void AdvanceNodeReadiesTheSoonestNodeStillWaiting()
	{
		Program.Start(HostTests.NewDataFolder());
		DebugConsole.IsOpen = false;
		// Gold's node, due in an hour, is the soonest still waiting, since Wood's time has passed
		// and Ore's is two hours off. So index 2 is readied and index 1 stays in the future.
		Rules.AddResourceNode("Wood", true, System.DateTime.Now.AddMinutes(-5));
		Rules.AddResourceNode("Ore", false, System.DateTime.Now.AddHours(2));
		Rules.AddResourceNode("Gold", false, System.DateTime.Now.AddHours(1));
		foreach (string c in AchievementTests.OpenTownDebug) Program.Run(c);
		Program.Run("tap 162 244");
		Assert.Contains("Soonest Resource Node Advanced!", Program.Run("show"));
		Assert.True(Rules.GetResourceNodes()[2].SpawnTime <= System.DateTime.Now);
		Assert.True(Rules.GetResourceNodes()[1].SpawnTime > System.DateTime.Now);
		DebugConsole.IsOpen = false;
	}

	/// <summary>Options, then Volume+ until the console opens: the dungeon's debug screen comes up.</summary>
	static string OpenAdventureDebug()
	{
		Program.Run("tap Command-Options");
		for (int i = 0; i < 8; i++) Program.Run("tap Command-VolumeUp");
		// Returns the screen dump so callers can check which debug view opened.
		return Program.Run("show");
	}

	static void EnterDungeon()
	{
		DungeonTests.Enter();
		DebugConsole.IsOpen = false;
		// CompassSize starts at 0, so the taps below are counted from Medium.
		Rules.SetPrefInt("CompassSize", 0);
	}

	[Fact]
	public void EachAdventureDebugCommandDoesWhatItSays()
	{
		EnterDungeon();
		Assert.Contains("view AdventureDebug", OpenAdventureDebug());
		Program.Run("tap Command-CompassSize");
		Assert.Equal(1, PlayerPrefs.GetInt("CompassSize"));
		Assert.Contains("text \"Compass: Large\"", Program.Run("show"));
		// One tap gave 1 and four more bring back 0, so the setting cycles through five values.
		for (int i = 0; i < 4; i++) Program.Run("tap Command-CompassSize");
		Assert.Equal(0, PlayerPrefs.GetInt("CompassSize"));
		Assert.Contains("text \"Compass: Medium\"", Program.Run("show"));
		Program.Run("tap Command-Debug");
		// Debug on this screen closed the console that the entrance had opened.
		Assert.False(DebugConsole.IsOpen);
		Program.Run("tap Command-Back");
		Assert.Contains("view Dungeon", Program.Run("show"));

		OpenAdventureDebug();
		Program.Run("tap Command-Debug");
		AdventureController before = AdventureController.Controller;
		Program.Run("tap Command-Restart");
		Program.Run("frames 30");
		Assert.Contains("view Dungeon", Program.Run("show"));
		// A different controller object shows the level was rebuilt.
		Assert.NotSame(before, AdventureController.Controller);

		Assert.Contains("view AdventureDebug", OpenAdventureDebug());
		Program.Run("tap Command-Flee");
		Program.Run("frames 10");
		string shown = Program.Run("show");
		Assert.Contains("view DungeonComplete", shown);
		Assert.Contains("text \"You fled the dungeon.\"", shown);
		DebugConsole.IsOpen = false;
	}

	[Fact]
	public void TheConsoleOpensOnTheEighthVolumeUpOfOneVisitAndTogglesOnTheDebugScreen()
	{
		Program.Start(HostTests.NewDataFolder());
		DebugConsole.IsOpen = false;
		Program.Run("tap Command-Options");
		// Seven taps, leave, then seven more. The count starts over on each visit, so fourteen
		// taps over two visits leave the options screen up.
		for (int i = 0; i < 7; i++) Program.Run("tap Command-VolumeUp");
		Program.Run("tap Command-Back");
		Program.Run("tap Command-Options");
		for (int i = 0; i < 7; i++) Program.Run("tap Command-VolumeUp");
		Assert.Contains("view System", Program.Run("show"));
		Assert.False(DebugConsole.IsOpen);
		Program.Run("tap Command-VolumeUp");
		Assert.Contains("view TownDebug", Program.Run("show"));

		Program.Run("tap Command-Debug");
		Assert.False(DebugConsole.IsOpen);
		Assert.DoesNotContain("FireCommand", Program.Run("show"));
		Program.Run("tap Command-Debug");
		Assert.True(DebugConsole.IsOpen);
		string shown = Program.Run("show");
		Assert.Contains("view TownDebug", shown);
		Assert.Contains("FireCommand - Debug", shown);
		// While the console stays open, the secret entrance opens the debug screen again.
		Program.Run("tap Command-Back");
		// In town the same taps lead to TownDebug, not AdventureDebug.
		Assert.Contains("view TownDebug", OpenAdventureDebug());
		DebugConsole.IsOpen = false;
	}

	[Fact]
	public void BuyingKeysLogsThePurchaseAndGrantsNothing()
	{
		EnterDungeon();
		int gold = Rules.GetResource("Gold"), jewels = Rules.GetResource("Jewel");
		Program.Run("key K");
		string shown = Program.Run("show");
		Assert.Contains("view BuyKeys", shown);
		Assert.Contains("text \"You don't have any keys!\"", shown);

		// Console.Error is swapped for a StringWriter so the purchase log can be read, and it is
		// restored in finally even if the tap throws.
		TextWriter err = System.Console.Error;
		StringWriter log = new StringWriter();
		System.Console.SetError(log);
		try { Program.Run("tap Command-Buy"); }
		finally { System.Console.SetError(err); }
		Assert.Contains("Purchase issued SPROG_IAP_K_SM #1", log.ToString());
		Assert.Contains("Metrics: IAP:SPROG_IAP_K_SM:1", log.ToString());
		Assert.Contains("view BuyKeys", Program.Run("show"));
		// Gold and jewels are unchanged, so the buy is only logged.
		Assert.Equal(gold, Rules.GetResource("Gold"));
		Assert.Equal(jewels, Rules.GetResource("Jewel"));

		Program.Run("tap Command-Discard");
		// Discard leaves the key shop and returns to the dungeon.
		Assert.Contains("view Dungeon", Program.Run("show"));
	}
}
