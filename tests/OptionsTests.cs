/*
 * These tests check the options and key-bindings screens. Each test starts the program on a fresh
 * data folder and drives it with tap, key and frames commands, reading the screen back through the
 * show text. The results are then checked against PlayerPrefs, Rules and the Application state.
 * Two tests rely on bindings persisting in the data folder across separate runs, and one works
 * from inside a dungeon.
 */
using UnityEngine;
using Xunit;

/// <summary>The options screen and the key-bindings screen, driven from the town as the host drives them.</summary>
public class OptionsTests
{
	[Fact]
	public void OptionsChangeVolumeAskBeforeQuittingAndGoBack()
	{
		Program.Start(HostTests.NewDataFolder());
		Program.Run("tap Command-Options");
		Assert.Contains("view System", Program.Run("show"));
		Program.Run("tap Command-VolumeDown");
		Program.Run("tap Command-MusicVolumeDown");
		Program.Run("tap Command-MusicVolumeDown");
		// Both stored values must also appear as text in the show output at 183-184, so the labels
		// must reflect the taps.
		Assert.Equal(90, PlayerPrefs.GetInt("GlobalSoundVolume"));
		Assert.Equal(80, PlayerPrefs.GetInt("GlobalMusicVolume"));
		string shown = Program.Run("show");
		Assert.Contains("text \"90\"", shown);
		Assert.Contains("text \"80\"", shown);

		Program.Run("tap Command-Quit");
		// Quit does not quit at once: it opens a yes/no dialog. Answering No returns to the System
		// view and leaves Application.Quitting false.
		Assert.Contains("view _DialogYesNo", Program.Run("show"));
		Program.Run("tap Command-No");
		Assert.Contains("view System", Program.Run("show"));
		Assert.False(Application.Quitting);

		Program.Run("tap Command-Back");
		Assert.Contains("view Town", Program.Run("show"));
	}

	[Fact]
	public void SettingsAreKeptAndFormFactorRebuildsTheViews()
	{
		Program.Start(HostTests.NewDataFolder());
		Program.Run("tap Command-Options");
		Program.Run("tap Command-DifficultyS");
		Program.Run("tap Command-HandednessLeft");
		Program.Run("tap Command-Compass3");
		Program.Run("tap Command-BloodOff");
		Assert.Equal("Savage", Rules.GetDifficulty());
		Assert.Equal("Left", Rules.GetHandedness());
		Assert.Equal(3, PlayerPrefs.GetInt("CompassSize"));
		// Gore is read with a default of 1, so the expected 0 can only come from the stored value
		// written by BloodOff.
		Assert.Equal(0, Rules.GetPrefInt("Gore", 1));

		// After the views are rebuilt, the screen must still be System and Back must still lead to
		// the Town.
		Program.Run("tap Command-FormFactorSmall");
		Assert.True(Rules.IsSmallFormFactor());
		Assert.Contains("view System", Program.Run("show"));
		Program.Run("tap Command-Back");
		Assert.Contains("view Town", Program.Run("show"));
	}

	[Fact]
	public void AColliderAddedAgainKeepsItsSize()
	{
		Program.Start(HostTests.NewDataFolder());
		QualeVel.ViewControl Control = new QualeVel.ViewControl();
		Control.AddCollider(200, 80, "Command-Test");
		Control.EnableCollider(false);
		// The second, argument-free AddCollider, called after disabling the first, must keep the
		// 200 by 80 size set by the first call. The z size is expected to be 1.
		Control.AddCollider();
		Assert.Equal(new Vector3(200, 80, 1), Control.Elements["_Collider"].GetComponent<BoxCollider>().size);
	}

	[Fact]
	public void ARemappedKeyIsShownAndKeptAfterARestart()
	{
		string data = HostTests.NewDataFolder();
		// Remap:1:0 waits for a key, and F5 is then taken as the binding. The two frames let the
		// label update before the final show, which must draw F5 at 502,598.
		string shown = HostTests.RunProgram(data, "tap Command-Options", "tap Command-Keybinds", "show", "tap Command-Remap:1:0", "key F5", "frames 2", "show");
		Assert.Contains("view Bindings", shown);
		Assert.Contains("text \"F5\" @502,598", shown);

		// A second run on the same data folder, with no remap, must still show F5 at the same
		// spot. So the binding is read back from storage.
		shown = HostTests.RunProgram(data, "tap Command-Options", "tap Command-Keybinds", "show");
		Assert.Contains("view Bindings", shown);
		Assert.Contains("text \"F5\" @502,598", shown);
	}

	[Fact]
	public void EditControlsOpensInADungeonAndLeavingItEndsTheWaitForAKey()
	{
		DungeonTests.Enter();
		Program.Run("tap Command-Options");
		Program.Run("tap Command-Keybinds");
		Assert.Contains("view Bindings", Program.Run("show"));
		Program.Run("tap Command-Remap:1:0");
		Program.Run("tap Command-Back");
		// The Escape pressed after leaving the bindings screen must not be taken as the new key.
		// The binding read by GetText(0, 1) must still be UpArrow.
		Program.Run("key Escape");
		Program.Run("frames 2");
		Assert.Contains("view Dungeon", Program.Run("show"));
		Assert.Equal("UpArrow", cInput.GetText(0, 1));
	}
}
