using UnityEngine;

public class GameController : MonoBehaviour {

	public static GameController CurrentController;
	public QualeVel.Actor Player;
	public Camera MapCamera;
	public Camera UICamera;
	public double GameTime = 0;
		
	// Update is called once per frame
	void Update () 
	{
		// Accumulates unscaled seconds of frames only while this component is enabled.
		GameTime += Time.deltaTime;
	}
}
