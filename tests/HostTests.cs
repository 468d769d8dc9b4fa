using System.IO;
using System.Reflection;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as play/ does, in a fresh data folder, and drives it with the host's typed input.</summary>
public class HostTests
{
	/// <summary>
	/// A new data folder for a new game. What the game keeps in memory across a start in one process (its caches of
	/// the prefs, the quest completions waiting) starts empty, as in a new process.
	/// </summary>
	public static string NewDataFolder()
	{
		foreach (string Cache in new[] { "PrefInts", "ResourceCache" })
		{
			((System.Collections.IDictionary)typeof(Rules).GetField(Cache, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}
		foreach (string List in new[] { "_UnlockedVillagers", "_UnlockedItems", "_ConsumableInventory", "_Handedness", "ResourceNodes" })
		{
			typeof(Rules).GetField(List, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		QualeVel.QuestManager.CompletedQuestsMessages.Clear();
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Runs the program itself, as a restart would, on the typed commands; returns what it printed.</summary>
	public static string RunProgram(string dataFolder, params string[] commands)
	{
		var start = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" \"" + dataFolder + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		using (var p = System.Diagnostics.Process.Start(start))
		{
			p.ErrorDataReceived += (s, e) => { };
			p.BeginErrorReadLine();
			foreach (string c in commands) p.StandardInput.WriteLine(c);
			p.StandardInput.WriteLine("quit");
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void StartOpensTheTownAndAnswersShow()
	{
		Program.Start(NewDataFolder());
		string shown = Program.Run("show");
		Assert.Contains("scene Town", shown);
		Assert.Contains("commands:", Program.Run("help"));
	}
}
