/*
 * These tests check that progress written during one run is read back from the data folder or the
 * prefs. The first test writes progress in one run and reads it back in a second run on the same
 * folder. The second test saves and reloads the prefs within one run.
 */
using System.Linq;
using QualeVel;
using UnityEngine;
using Xunit;

/// <summary>Progress kept in the data folder and found again after a restart.</summary>
public class SaveTests
{
	[Fact]
	public void ProgressIsFoundAgainAfterQuittingAndRestarting()
	{
		string data = HostTests.NewDataFolder();
		// On the town debug screen: Add Resources (512,384), Class Unlock (162,384), Dungeon Unlock (162,664).
		HostTests.RunProgram(data, new[] { "tap Command-Options", "tap Command-MusicVolumeDown" }.Concat(AchievementTests.OpenTownDebug)
			.Concat(new[] { "tap 512 384", "tap Command-OK", "tap 162 384", "tap Command-OK", "tap 162 664", "tap Command-OK", "tap Command-Back" }).ToArray());

		// Splitting on the town prefix makes element 1 the town screen, element 2 the achievements
		// screen and element 3 the options screen. Element 0 is whatever comes before the first
		// show.
		string[] shown = HostTests.RunProgram(data, "show", "tap Command-Achivements", "show", "tap Command-Back", "tap Command-Options", "show")
			.Split("scene Town, view ");
		Assert.Contains("text \"100000\"", shown[1]);
		Assert.Contains("text \"10000\"", shown[1]);
		Assert.Contains("TownVillagerAtlas1,bertha", shown[1]);
		Assert.Contains("TownVillagerAtlas1,spencer", shown[1]);
		// A split gives one more piece than there are separators, so this asserts exactly two
		// check sprites.
		Assert.Equal(2, shown[2].Split("sprite BaseAtlas1,check @").Length - 1);
		Assert.StartsWith("System", shown[3]);
		Assert.Contains("text \"90\"", shown[3]);

		// The persistent data path is pointed at the folder before ClassManager is queried, so the
		// unlock is read from that saved data.
		Application.persistentDataPath = data;
		Assert.True(ClassManager.IsClassUnlocked("Vampire"));
	}

	[Fact]
	public void QuestsTakenAndDoneAreReadBackFromTheSavedPrefs()
	{
		Program.Start(HostTests.NewDataFolder());
		QuestManager.AddQuest("A3");
		QuestManager.AddQuest("B1");
		QuestManager.CompletedQuestsMessages.Enqueue("A3");
		// Update handles the queued completion of A3 before the save. After the reload, A3 must be
		// completed and B1 must be the only active quest.
		QuestManager.Update();
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		Assert.True(QuestManager.CompletedQuest("A3"));
		Assert.Equal(new[] { "B1" }, QuestManager.ActiveQuests);
	}
}
