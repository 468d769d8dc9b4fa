/*
 * These tests check the town hub. Each test starts a new game on a fresh data folder and seeds
 * prefs, items, stock and resources directly through Rules and PlayerPrefs. It then drives the
 * views with typed host commands through Program.Run and checks what "show" prints or what the
 * prefs hold. Waits of "frames N" come before a show wherever a tap opens another view. Won writes
 * the prefs of a dungeon win, so the map and chest tests can begin from a won state without
 * playing.
 */
using QualeVel;
using UnityEngine;
using Xunit;

/// <summary>The town hub (issue 6): the world map, the class and equipment pick, setting out, the mega chest.</summary>
public class TownTests
{
	/// <summary>A new game on a fresh data folder, as a first start of play/ makes it.</summary>
	static void NewGame()
	{
		Program.Start(HostTests.NewDataFolder());
	}

	/// <summary>The prefs a win of the dungeon with the class leaves (Rules.SetWonDungeon's, without its awards).</summary>
	static void Won(string Dungeon, string Difficulty, string Class)
	{
		// With Woods1, Hard and Farmer this sets DW_WOODS1, DW_WOODS1_HARD, DW_FARMER_WOODS1 and
		// DW_FARMER_WOODS1_HARD to 1; the keys are written upper-cased.
		foreach (string Key in new[] { "DW_" + Dungeon, "DW_" + Class + "_" + Dungeon })
		{
			PlayerPrefs.SetInt(Key.ToUpper(), 1);
			PlayerPrefs.SetInt((Key + "_" + Difficulty).ToUpper(), 1);
		}
	}

	[Fact]
	public void WorldMapShowsStarsPerClassAndDifficultyAndLocksWhatIsNotYetOpen()
	{
		NewGame();
		Won("Woods1", "Hard", "Farmer");
		Program.Run("tap Command-Worldmap");
		// This lets the map view settle before "show" lists its sprites and their positions.
		Program.Run("frames 90");
		string shown = Program.Run("show");
		Assert.Contains("view Worldmap", shown);
		// Woods I won on Hard with the Farmer: a gold marker with the Farmer's gold star; Woods II opened by it.
		Assert.Contains("sprite MapAtlas1,location_gold @132,134", shown);
		Assert.Contains("sprite MapAtlas1,star_gold @132,89", shown);
		// Woods II is red with an empty star, because it is open but not won; Woods III is grey.
		Assert.Contains("sprite MapAtlas1,location_red @262,214", shown);
		Assert.Contains("sprite MapAtlas1,star_empty @262,169", shown);
		Assert.Contains("sprite MapAtlas1,location_grey @182,334", shown);

		// Tapping a grey dungeon leaves the map showing, while an open one moves on to the class
		// pick.
		Program.Run("tap Command-SelectDungeon:Woods3");
		Assert.Contains("view Worldmap", Program.Run("show"));
		Program.Run("tap Command-SelectDungeon:Woods2");
		Assert.Contains("view PickClass", Program.Run("show"));
	}

	[Fact]
	public void AFirstStartUnlocksTheFarmerOnlyAndPicksHim()
	{
		NewGame();
		Assert.True(ClassManager.IsClassUnlocked("Farmer"));
		Assert.True(Rules.HasItem("Pitchfork"));
		Assert.True(Rules.HasPref("U_Cottage"));

		Program.Run("tap Command-Worldmap");
		Program.Run("tap Command-SelectDungeon:Woods1");
		string shown = Program.Run("show");
		Assert.Contains("button Command-PickClass:Farmer", shown);
		// The Thief is listed only as text, with no button, so tapping its command finds nothing.
		Assert.Contains("text \"Thief\"", shown);
		Assert.DoesNotContain("Command-PickClass:Thief", shown);
		Assert.Contains("nothing to tap", Program.Run("tap Command-PickClass:Thief"));

		Program.Run("tap Command-PickClass:Farmer");
		Assert.Contains("view PickEquipment", Program.Run("show"));
	}

	[Fact]
	public void PicksOnTheWheelsAreKeptAndSettingOutLoadsTheAdventure()
	{
		NewGame();
		Rules.AddItem("HealthPotion");
		Rules.AddItem("StaminaPotion");
		Rules.AddConsumable("HealthPotion", 1);
		Rules.AddConsumable("StaminaPotion", 1);
		// Owned once, but none left in the stock: not offered.
		Rules.AddItem("HastePotion");
		Program.Run("tap Command-Worldmap");
		Program.Run("tap Command-SelectDungeon:Woods1");
		Program.Run("tap Command-PickClass:Farmer");
		Assert.DoesNotContain("Haste Potion", Program.Run("show"));
		// After each wheel scrolls down once, the weapon and armor picks still read Pitchfork and
		// FarmerArmor1. The consumable pick moves from HealthPotion to StaminaPotion.
		Program.Run("tap Command-ScrollWheelDownWeapon");
		Program.Run("tap Command-ScrollWheelDownArmor");
		Program.Run("tap Command-ScrollWheelDownConsumable");
		Assert.Equal("Pitchfork", PlayerPrefs.GetString("SelWeaponFarmer"));
		Assert.Equal("FarmerArmor1", PlayerPrefs.GetString("SelArmorFarmer"));
		Assert.Equal("StaminaPotion", PlayerPrefs.GetString("SelConsumableFarmer"));

		// Back and in again: the wheel turns to the kept pick.
		Program.Run("tap Command-Back");
		Program.Run("tap Command-PickClass:Farmer");
		Assert.Equal("StaminaPotion", PlayerPrefs.GetString("SelConsumableFarmer"));

		Program.Run("tap Command-Start");
		Program.Run("frames 30");
		string shown = Program.Run("show");
		Assert.Contains("scene Adventure", shown);
		Assert.Contains("text \"Woods I - 1/2\"", shown);
		// The dungeon id joins the dungeon and the difficulty with an underscore.
		Assert.Equal("Woods1_Hard", AdventureController._CurrentDungeon);
		Assert.Equal("Farmer", AdventureController.Controller.PlayerClass.ID);
		Assert.Equal("Pitchfork", AdventureController.OriginalWeapon);
		Assert.Equal("FarmerArmor1", AdventureController.OriginalArmor);
		Assert.Equal("StaminaPotion", AdventureController.OriginalConsumable);
	}

	[Fact]
	public void AWheelFilledAgainWithFewerCardsAndNoKeptPickTakesItsFirstCard()
	{
		NewGame();
		foreach (string Potion in new[] { "HealthPotion", "StaminaPotion" })
		{
			Rules.AddItem(Potion);
			Rules.AddConsumable(Potion, 1);
		}
		Program.Run("tap Command-Worldmap");
		Program.Run("tap Command-SelectDungeon:Woods1");
		Program.Run("tap Command-PickClass:Farmer");
		Program.Run("tap Command-ScrollWheelDownConsumable");
		Assert.Equal("StaminaPotion", PlayerPrefs.GetString("SelConsumableFarmer"));

		// This takes the stock of StaminaPotion from 1 to 0, so a refill of the wheel leaves only
		// HealthPotion.
		Rules.AddConsumable("StaminaPotion", -1);
		object Wheel = ViewManager.Manager["PickEquipment"]["ClassPanel"]["Consumable"];
		// Calling SetFilters through reflection refills the wheel without the kept pick, so the
		// first card, HealthPotion, is written back to the pref.
		Wheel.GetType().GetMethod("SetFilters").Invoke(Wheel, new object[] { "Consumable", "Farmer" });
		Assert.Equal("HealthPotion", PlayerPrefs.GetString("SelConsumableFarmer"));
	}

	[Fact]
	public void TheMegaChestOfAWonDungeonOffersItsRewardOnce()
	{
		NewGame();
		Won("Woods1", "Easy", "Farmer");
		// Ingot starts at 0, so the reward's single Ingot is checked as an exact total.
		Rules.SetResource("Ingot", 0);
		Program.Run("tap Command-Worldmap");
		Program.Run("tap TapCommand{nopunch}-MegaChestWoods1");
		Program.Run("frames 30");
		string shown = Program.Run("show");
		Assert.Contains("view PickReward", shown);
		Assert.Contains("text \"1 Ingot\"", shown);

		Program.Run("tap Command-TakeReward");
		Program.Run("frames 30");
		Assert.Contains("view Worldmap", Program.Run("show"));
		Assert.Equal(1, Rules.GetResource("Ingot"));

		// Neither the chest again nor a new visit to the map offers it once more.
		Program.Run("tap TapCommand{nopunch}-MegaChestWoods1");
		// Back and then Worldmap opens the map anew, checking that a fresh visit does not offer
		// the reward again.
		Program.Run("tap Command-Back");
		Program.Run("tap Command-Worldmap");
		Program.Run("frames 30");
		Assert.Contains("view Worldmap", Program.Run("show"));
		Assert.Equal(1, Rules.GetResource("Ingot"));
	}
}
