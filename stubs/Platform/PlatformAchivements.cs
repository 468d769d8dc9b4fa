// Stand-in for the platform's achievement service (the store's own achievements): it only logs what would be reported.
using UnityEngine;

public static class PlatformAchivements
{
	public static void Report(string ID, int Percent)
	{
		Debug.Log("Platform achievement " + ID + ": " + Percent + "%");
	}
}
