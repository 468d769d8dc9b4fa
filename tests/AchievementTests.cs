/*
 * Checks achievements both on screen and through Rules calls. One run shows the achievements
 * screen before and after the town debug screen wins the easy dungeons. The other awards wins
 * directly and watches gold and AchivementManager.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The achievements list and its awards.</summary>
public class AchievementTests
{
	/// <summary>The hidden console: eight Volume+ at full volume on the options screen open it and the town's debug screen.</summary>
	internal static readonly string[] OpenTownDebug = new[] { "tap Command-Options" }.Concat(Enumerable.Repeat("tap Command-VolumeUp", 8)).ToArray();

	[Fact]
	public void TheListShowsDoneAndOpenAchievementsAndMeetingThemUnlocksTheirVillagers()
	{
		string data = HostTests.NewDataFolder();
		// Dungeon Unlock (at 162,664 on the town debug screen) wins the easy dungeons, twice.
		string[] shown = HostTests.RunProgram(data, new[] { "tap Command-Achivements", "show", "tap Command-Back" }
			.Concat(OpenTownDebug).Concat(new[] { "tap 162 664", "tap Command-OK", "tap 162 664", "tap Command-OK", "tap Command-Back",
			"tap Command-Achivements", "show" }).ToArray()).Split("scene Town, view Achivements");
		Assert.Equal(3, shown.Length);
		Assert.Contains("text \"Clear Woods 1\"", shown[1]);
		Assert.Contains("text \"New villager: Bertha\"", shown[1]);
		Assert.Contains("text \"New villager: Spencer\"", shown[1]);
		Assert.DoesNotContain("BaseAtlas1,check @", shown[1]);

		Assert.DoesNotContain("New villager:", shown[2]);
		// The split count minus one is the number of check sprites, so two achievements are marked
		// done.
		Assert.Equal(2, shown[2].Split("sprite BaseAtlas1,check @").Length - 1);
		Assert.Contains("text \"Clear Ice 1\"", shown[2]);
		Assert.Contains("text \"1000\"", shown[2]);

		// Points persistentDataPath at the run's data folder before PlayerPrefs is read.
		Application.persistentDataPath = data;
		Assert.Equal("Bertha,Spencer", PlayerPrefs.GetString("UnlockedVillagers"));
	}

	[Fact]
	public void AnAwardIsGivenOnceAndEveryClassMeansAllSix()
	{
		Program.Start(HostTests.NewDataFolder());
		int gold = Rules.GetResource("Gold");
		Rules.SetWonDungeon("Ice1_Easy", "Farmer");
		Rules.SetWonDungeon("Ice1_Easy", "Warrior");
		// Two classes winning the same dungeon pay the 1000 only once.
		Assert.Equal(gold + 1000, Rules.GetResource("Gold"));

		Rules.SetWonDungeon("Woods1_Savage", "Farmer");
		Assert.False(QualeVel.AchivementManager.TestAchivement("SAVAGE_1"));
		Assert.False(QualeVel.AchivementManager.TestAchivement("DUNGEON1_EASY"));
		foreach (string c in new[] { "Warrior", "Thief", "Wizard", "Vampire", "Archer" })
		{
			Rules.SetWonDungeon("Woods1_Savage", c);
		}
		Assert.True(QualeVel.AchivementManager.TestAchivement("SAVAGE_1"));
		Assert.Equal(gold + 2000, Rules.GetResource("Gold"));
		// Puts gold back to the value it had before the awards.
		Rules.SetResource("Gold", gold);
	}
}
