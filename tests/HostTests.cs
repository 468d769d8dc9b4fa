using System.IO;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as play/ does, in a fresh data folder, and drives it with the host's typed input.</summary>
public class HostTests
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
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
