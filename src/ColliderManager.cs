/*
 * Forwards Unity's mouse enter and exit callbacks for this object's collider to optional Action
 * delegates, and does nothing when a delegate is unset.
 */
using UnityEngine;
using System;

namespace QualeVel
{
public class ColliderManager : MonoBehaviour {
	
	
	public Action	MouseEnterEvent;
	public Action	MouseExitEvent;
	
	public void OnMouseEnter()
	{
		if( MouseEnterEvent != null )
			MouseEnterEvent();
	}
	
	public void OnMouseExit()
	{
		if( MouseExitEvent != null )
			MouseExitEvent();
	}
}
}
