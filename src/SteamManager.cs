using UnityEngine;

/// <summary>
/// The platform wrapper: quitting goes through the engine.
/// </summary>
public static class SteamManager
{
	public static void Quit()
	{
		Application.Quit();
	}
}
