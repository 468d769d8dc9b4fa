using Xunit;

public class FlagManagerTests
{
	[Fact]
	public void UnsetFlagStoresFalseAndHidesTheDefault()
	{
		FlagManager.Init();
		Assert.True(FlagManager.GetFlag("T20Arrow", true));
		FlagManager.SetFlag("T20Arrow");
		Assert.True(FlagManager.GetFlag("T20Arrow"));
		FlagManager.UnsetFlag("T20Arrow");
		Assert.False(FlagManager.GetFlag("T20Arrow", true));
	}
}
