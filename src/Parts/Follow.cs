/*
 * Each frame moves the owner to the target's world position plus a fixed offset, but only while
 * neither is destroyed or dead.
 */
using UnityEngine;

namespace QualeVel.Parts
{
	public class Follow : IPart
	{
		Actor FollowTarget;
		Vector3 FollowOffset;
		
		public Follow(Actor A, Vector3 Offset)
		{
			FollowTarget = A;
			FollowOffset = Offset;
		}

		public override void Update ()
		{

			if (ParentObject != null && !FollowTarget.bDestroyed && !ParentObject.bDestroyed && !ParentObject.Dead && !FollowTarget.Dead)
			{
				ParentObject.WorldPosition = FollowTarget.WorldPosition + FollowOffset;
			}
		}
	}
}
