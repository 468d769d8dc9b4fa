using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Sits on an actor's object and updates the actor every frame.
	/// </summary>
	public class ActorUpdateHook : MonoBehaviour
	{
		public Actor Parent;

		void Update()
		{
			if (this.Parent != null)
			{
				this.Parent.Update();
			}
		}
	}
}
