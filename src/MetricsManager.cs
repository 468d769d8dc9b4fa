using UnityEngine;

/// <summary>
/// Analytics: each event is only written to the log.
/// </summary>
public static class MetricsManager
{
	public static void LogEvent(string Event)
	{
		Debug.Log("Metrics: " + Event);
	}
}
