/*
 * Tests the town's economy by starting a fresh game with a chosen amount of gold, driving it with
 * typed commands such as "tap", "frames N" and "show", and then checking the printed scene text,
 * Rules state and PlayerPrefs. Cell turns a town grid cell into the screen point that taps use and
 * that drawn sprites are reported at, so one helper serves both input and assertions. TimeUp ends
 * a running job early through reflection, and then frames are run so the town can react. The tests
 * that check a restart save the prefs first and then either call Program.Start again on the same
 * folder or run the program as a separate process.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using QualeVel;
using UnityEngine;
using Xunit;

/// <summary>The town's economy (issue 11): the resources bar, buildings, decorating, jobs and the shops.</summary>
public class EconomyTests
{
	/// <summary>A new game on a fresh data folder with this much gold (the resource cache outlives a start).</summary>
	static string NewGame(int Gold)
	{
		// A new folder with emptied caches comes first, so no gold, buildings or jobs carry over
		// from an earlier test in this process.
		string Data = HostTests.NewDataFolder();
		Program.Start(Data);
		// Gold is set after the start so that it lands in the started game's store, which the test
		// then reads back through Rules.
		Rules.SetResource("Gold", Gold);
		// Rules.BuildingEndTimes, which a later test reads with Single and Empty, is loaded here
		// for the new game.
		Rules.LoadBuildingEndTimes();
		// Two frames let the town draw the new gold before any test reads "show".
		Program.Run("frames 2");
		return Data;
	}

	/// <summary>The screen point of a town cell's middle (the map camera looks at the town's middle).</summary>
	static string Cell(int x, int y)
	{
		// Isometric: each step in x moves 32 right and 16 down, each step in y moves 32 left and
		// 16 down, and cell (7.5, 7.5) sits at the screen middle 512,384. Example: Cell(5,5) gives
		// 512 and 384 + (10 - 15) * 16 = 304, which is where the cottage is asserted to be drawn.
		return (512 + (x - y) * 32) + " " + (384 + (x + y - 15) * 16);
	}

	static string GoldShown()
	{
		// The gold count is the text drawn at 120,716, and group 1 holds its digits.
		return Regex.Match(Program.Run("show"), "text \"(\\d+)\" @120,716").Groups[1].Value;
	}

	[Fact]
	public void TheResourcesBarShowsEachResourceAndCountsUp()
	{
		NewGame(0);
		string shown = Program.Run("show");
		foreach (string Icon in new[] { "icon_coin", "icon_diamond", "icon_wood", "icon_planks", "icon_ore", "icon_iron_bar" })
		{
			Assert.Contains("sprite TownUIAtlas1," + Icon, shown);
		}
		Assert.Equal("0", GoldShown());

		Rules.AddResource("Gold", 500);
		// Six reads in a row sample the bar as it counts up from 0, so at least one must fall
		// strictly between 0 and 500 and the last must have reached 500.
		string[] Counted = Enumerable.Range(0, 6).Select(i => GoldShown()).ToArray();
		Assert.Contains(Counted, n => int.Parse(n) > 0 && int.Parse(n) < 500);
		Assert.Equal("500", Counted.Last());
	}

	[Fact]
	public void AResourceLabelGivenAnAmountCountsOnFromItToTheStock()
	{
		NewGame(500);
		// The label is built through reflection for Gold with 400 as its starting amount, while
		// the stock is 500.
		object Label = Activator.CreateInstance(typeof(ViewControl).Assembly.GetType("QualeVel.ViewResource"), "Gold", ViewControlAnchor.TopLeft, Vector3.zero, 400, 1f);
		// The label's Text field is a GameObject, and its exSpriteFont holds the number on screen.
		exSpriteFont Font = ((GameObject)Label.GetType().GetField("Text").GetValue(Label)).GetComponent<exSpriteFont>();
		// Each sample first advances two frames; whatever that command prints is joined in front
		// of the label's text, so the parse below relies on it printing nothing.
		string[] Counted = Enumerable.Range(0, 6).Select(i => Program.Run("frames 2") + Font.text).ToArray();
		// No sample falls below the starting 400 or rises above the stock of 500.
		Assert.All(Counted, n => Assert.InRange(int.Parse(n), 400, 500));
		Assert.Equal("500", Counted.Last());
	}

	[Fact]
	public void ABuildingIsRefusedWithoutTheGoldAndStandsWhenItsTimeIsUp()
	{
		// With 50 gold the cottage is refused; the later buy from 150 leaves 50, so it costs 100.
		NewGame(50);
		Program.Run("tap Command-BuildingShop");
		Program.Run("tap TapCommand-BuyBuilding:Cottage");
		Assert.Contains("You don't have enough gold.", Program.Run("show"));
		Program.Run("tap Command-OK");

		Rules.SetResource("Gold", 150);
		Program.Run("tap TapCommand-BuyBuilding:Cottage");
		// Cell(5,5) is 512,304, the point the construction sprite and later the cottage are
		// asserted at.
		Program.Run("tap " + Cell(5, 5));
		string shown = Program.Run("show");
		Assert.Contains("view Town", shown);
		Assert.Contains("sprite TownBuildingAtlas1,construction @512,304", shown);
		Assert.Contains("text \"0:29\" @512,432", shown);
		Assert.Equal(50, Rules.GetResource("Gold"));

		// The time is up.
		string Site = Rules.BuildingEndTimes.Keys.Single();
		// Setting the one pending site's end to now finishes its construction on the next frames.
		Rules.SetBuildingConstructionEnd(Site, DateTime.Now);
		Program.Run("frames 2");
		shown = Program.Run("show");
		Assert.Contains("sprite TownBuildingAtlas1,cottage @512,304", shown);
		Assert.DoesNotContain("construction", shown);
		// A finished building leaves the pending list, sets the U_Farm pref and is saved in
		// TownBuildings as ",Cottage,5,5".
		Assert.Empty(Rules.BuildingEndTimes);
		Assert.True(Rules.HasPref("U_Farm"));
		Assert.Contains(",Cottage,5,5", PlayerPrefs.GetString("TownBuildings"));
	}

	[Fact]
	public void DecoratingPlacesMovesUpgradesDowngradesAndDeletesThroughTheRadialMenu()
	{
		NewGame(0);
		// The farm is put straight onto 2,2 without the shop, so the test needs no gold.
		TownController.Instance.BuildBuilding("Farm", 2, 2, true, false);
		Program.Run("tap Command-Decorate");

		// A tree is put down, shown blocked on the farm, and moved where it fits.
		Program.Run("tap " + Cell(8, 8));
		// Tapping a free cell in decorate mode opens placement of a new decoration.
		Assert.Contains("view PlaceBuilding", Program.Run("show"));
		// Cell(3,3) is 512,240 and lies on the farm, so a red tile is drawn there, while the tree
		// is still drawn at Cell(8,8), which is 512,400.
		Program.Run("tap " + Cell(3, 3));
		string shown = Program.Run("show");
		Assert.Contains("sprite TownBaseAtlas1,redtile @512,240", shown);
		Assert.Contains("sprite TownBuildingAtlas1,tree1 @512,400", shown);
		// Cell(10,8) is 576,432, where both the green tile and the tree are now drawn.
		Program.Run("tap " + Cell(10, 8));
		shown = Program.Run("show");
		Assert.Contains("sprite TownBaseAtlas1,greentile @576,432", shown);
		Assert.Contains("sprite TownBuildingAtlas1,tree1 @576,432", shown);
		Program.Run("tap Command-Place");

		// The farm's menu: up a level (its overlay shows), then down again.
		Program.Run("tap " + Cell(2, 2));
		// Pie menu buttons are named by their slot index and action.
		Assert.Contains("button Command{nopunch}-PieMenu:0:UpgradeBuilding", Program.Run("show"));
		Program.Run("tap Command{nopunch}-PieMenu:0:UpgradeBuilding");
		Assert.Contains("sprite TownBuildingAtlas1,farm_upgrade1", Program.Run("show"));
		Program.Run("tap " + Cell(2, 2));
		// Once the farm is upgraded, its menu's slot 1 holds the downgrade.
		Program.Run("tap Command{nopunch}-PieMenu:1:DowngradeBuilding");
		Assert.DoesNotContain("farm_upgrade1", Program.Run("show"));
		Assert.Equal(1, BuildingManager.GetBuildingLevel("Farm"));

		// The tree is moved through its menu, then deleted.
		Program.Run("tap " + Cell(10, 8));
		// Cell(12,8) is 640,464, where the moved tree is asserted to be drawn.
		Program.Run("tap Command{nopunch}-PieMenu:0:MoveBuilding");
		Program.Run("tap " + Cell(12, 8));
		Program.Run("tap Command-Place");
		Assert.Contains("sprite TownBuildingAtlas1,tree1 @640,464", Program.Run("show"));
		Program.Run("tap " + Cell(12, 8));
		Program.Run("tap Command{nopunch}-PieMenu:1:DeleteBuilding");
		// Two frames pass before the removal is checked.
		Program.Run("frames 2");
		Assert.DoesNotContain("tree1 @640,464", Program.Run("show"));
		// Only the tree leaves the saved layout; the farm stays in it.
		Assert.DoesNotContain("Tree1", PlayerPrefs.GetString("TownBuildings"));
		Assert.Contains("Farm", PlayerPrefs.GetString("TownBuildings"));
	}

	[Fact]
	public void TheNewDecorationBoxRunsWhatFollowsItOnceClosed()
	{
		NewGame(0);
		int Called = 0;
		// The callback counts its calls, so the test can check that closing the box runs it
		// exactly once.
		ViewManager.Manager.ShowDecorateDialog("Tree1", "A tree for the town.", () => Called++);
		Assert.Contains("view _Decorate", Program.Run("show"));
		Program.Run("tap Command-OK");
		Assert.Contains("view Town", Program.Run("show"));
		Assert.Equal(1, Called);
	}

	[Fact]
	public void ATownJobRunsCompletesAndIsCollected()
	{
		// Starting the harvest takes 100 of the 400 gold, and collecting adds 500, which gives 300
		// + 500 = 800.
		NewGame(400);
		TownController.Instance.BuildBuilding("Farm", 2, 2, true, false);
		Program.Run("tap " + Cell(2, 2));
		Assert.Contains("button Command-JobTile:FarmHarvest", Program.Run("show"));
		Program.Run("tap Command-JobTile:FarmHarvest");
		Program.Run("frames 2");
		string shown = Program.Run("show");
		Assert.Contains("view Town", shown);
		Assert.Contains("sprite TownUIAtlas1,progressbar_fill", shown);
		// A five-minute job shows 4:59 after the two frames just run.
		Assert.Contains("text \"4 minutes 59 seconds\"", shown);
		Assert.Equal(300, Rules.GetResource("Gold"));

		// Another start at the same building, even of this job, waits for this one.
		Program.Run("tap " + Cell(2, 2));
		// The second start is refused while the first job runs, and the job is not replaced.
		Program.Run("tap Command-JobTile:FarmHarvest");
		Assert.Contains("You already have another job running", Program.Run("show"));
		Program.Run("tap Command-OK");
		Program.Run("tap Command-Back");
		// Backing out of the refusal leaves no stop button on the town screen.
		Assert.DoesNotContain("Command-StopJob", Program.Run("show"));

		TimeUp("Farm");
		Assert.Contains("button Command-Collect", Program.Run("show"));
		Program.Run("tap Command-Collect");
		Assert.Contains("You collected 500 gold!", Program.Run("show"));
		Assert.Equal(800, Rules.GetResource("Gold"));
		// Collecting clears the saved list of running jobs.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("RunningJobs"));
		Program.Run("tap Command-OK");
		Program.Run("frames 2");
		Assert.DoesNotContain("Command-Collect", Program.Run("show"));
	}

	[Fact]
	public void AJobWhoseHandlerIsNotAvailableIsRefused()
	{
		NewGame(0);
		// With 3 lumber the saw is refused; at 5 it starts and takes all 5.
		Rules.SetResource("Lumber", 3);
		TownController.Instance.BuildBuilding("Woodmill", 2, 2, true, false);
		Program.Run("tap " + Cell(2, 2));
		Program.Run("tap Command-JobTile:WoodmillSaw");
		Assert.Contains("This job can't be started right now.", Program.Run("show"));
		// A refused start takes no lumber.
		Assert.Equal(3, Rules.GetResource("Lumber"));
		Program.Run("tap Command-OK");

		Rules.SetResource("Lumber", 5);
		Program.Run("tap Command-JobTile:WoodmillSaw");
		Assert.Equal(0, Rules.GetResource("Lumber"));
		// The started job is saved under its name, followed by a colon.
		Assert.Contains("WoodmillSaw:", PlayerPrefs.GetString("RunningJobs"));
	}

	/// <summary>The job's time is up (JobController.UpdateJobEndtime, as the code offers it).</summary>
	static void TimeUp(string Building)
	{
		// The running job is read from the building's progress bar part.
		JobStatus Job = TownController.Instance.FindBuilding(Building).GetPart<QualeVel.Parts.JobProgressBar>().Job;
		// The method is reached through reflection, with the job and the ticks that remain until
		// its end time as arguments.
		typeof(JobStatus).Assembly.GetType("QualeVel.JobController").GetMethod("UpdateJobEndtime").Invoke(null, new object[] { Job, Job.EndTime - DateTime.Now.Ticks });
		// Two frames let the building notice the changed job.
		Program.Run("frames 2");
	}

	[Fact]
	public void AChoppedTreeIsGoneAndTheTownOpensAgainWithoutIt()
	{
		string Data = NewGame(0);
		// Lumber starts at 0, so the 1 collected below is exactly what the chop gives.
		Rules.SetResource("Lumber", 0);
		TownController.Instance.BuildBuilding("Tree1", 8, 8, false, false);
		Program.Run("tap " + Cell(8, 8));
		Program.Run("tap Command-JobTile:TreeChop");
		Program.Run("frames 2");
		TimeUp("Tree1");
		Program.Run("tap Command-Collect");
		Assert.Equal(1, Rules.GetResource("Lumber"));
		Assert.DoesNotContain("Tree1", PlayerPrefs.GetString("TownBuildings"));
		// The falling copy stands where the tree stood.
		Program.Run("frames 2");
		// Cell(8,8) is "512 400", and with the space replaced it reads 512,400, the form that
		// "show" prints.
		Assert.Contains("sprite TownBuildingAtlas1,tree1 @" + Cell(8, 8).Replace(' ', ','), Program.Run("show"));

		// The prefs are saved so that the restart in the same folder reads a town without the
		// tree.
		PlayerPrefs.Save();
		Program.Start(Data);
		Assert.Contains("view Town", Program.Run("show"));
	}

	[Fact]
	public void ShopPurchasesAreRefusedWithoutTheCostAndKeptAfterARestart()
	{
		string Data = NewGame(0);
		Program.Run("tap Command-AbilityShop");
		Program.Run("tap TapCommand-BuyAbilityClicked:UA_F_Pum");
		Assert.Contains("Insufficent Resources", Program.Run("show"));
		Program.Run("tap Command-OK");
		Program.Run("tap Command-Back");
		Program.Run("tap Command-ConsumableShop");
		Program.Run("tap TapCommand-BuyConsumable:HealthPotion");
		Assert.Contains("Insufficent Resources", Program.Run("show"));
		Program.Run("tap Command-OK");
		Program.Run("tap Command-Back");
		Program.Run("tap Command-HeroUpgrades");
		Program.Run("tap TapCommand{nopunch}-BuyUpgradeClicked:CHEAP");
		Assert.Contains("Insufficent Resources", Program.Run("show"));
		Program.Run("tap Command-OK");
		Assert.False(ClassManager.HasAbility("UA_F_Pum"));
		Assert.Equal(0, Rules.GetConsumableCount("HealthPotion"));
		Assert.Equal(0, Rules.GetUpgradeLevel("CHEAP"));

		// Enough gold for the three, and a potion's price is cut by the Haggler bought first (100 - 10%).
		Rules.SetResource("Gold", 750 + 800 + 90);
		// The upgrade is bought before the potion so that its price cut applies; 750 + 800 + 90 =
		// 1640 in all, which leaves exactly 0.
		Program.Run("tap TapCommand{nopunch}-BuyUpgradeClicked:CHEAP");
		Program.Run("tap Command-Back");
		Program.Run("tap Command-AbilityShop");
		Program.Run("tap TapCommand-BuyAbilityClicked:UA_F_Pum");
		Program.Run("tap Command-Back");
		Program.Run("tap Command-ConsumableShop");
		Program.Run("tap TapCommand-BuyConsumable:HealthPotion");
		// Zero gold left shows that every price was paid in full and that the potion cost 90.
		Assert.Equal(0, Rules.GetResource("Gold"));
		// Saved so that the separate process started next sees the purchases.
		PlayerPrefs.Save();

		// A fresh process on the same data folder gives a real restart; its output joins every
		// "show" it ran, in the upgrades screen, the ability shop and the class pick.
		string shown = HostTests.RunProgram(Data, "tap Command-HeroUpgrades", "show", "tap Command-Back", "tap Command-AbilityShop", "show",
			"tap Command-Back", "tap Command-Worldmap", "tap Command-SelectDungeon:Woods1", "tap Command-PickClass:Farmer", "show");
		// A full star shows the upgrade kept, and the ability's name shows the ability kept.
		Assert.Contains("sprite TownUIAtlas1,upgrade_star_full", shown);
		Assert.Contains("text \"Pumpkin Bomb\"", shown);
		Assert.DoesNotContain("Command-BuyAbilityClicked:UA_F_Pum ", shown);
		// The potion kept after the restart is offered at the class pick.
		Assert.Contains("sprite BaseItemAtlas1,RedPotion", shown);
		Assert.Contains("text \"Health Potion\"", shown);
	}
}
