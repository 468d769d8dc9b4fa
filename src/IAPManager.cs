using UnityEngine;

internal class IAPManager
{
	public static GameObject ManagerObject;

	// Use this for initialization
	public static void Init ()
	{
		// Already initialized?
		if (IAPManager.ManagerObject != null) {
			return;
		}
	}

	// Request the purchase of Amounts of given Item
	public static void Purchase(string ID, int Amount)
	{
		Debug.Log("Purchase issued "+ID+" #"+Amount);
		// Only logs the request as an event formatted "IAP:id:amount".
		MetricsManager.LogEvent("IAP:"+ID+":"+Amount);
	}
}
