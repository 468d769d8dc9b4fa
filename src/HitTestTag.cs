using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Sits on a collider's object so a hit on it leads back to the actor it belongs to.
	/// </summary>
	public class HitTestTag : MonoBehaviour
	{
		public Actor ParentActor;
	}
}
