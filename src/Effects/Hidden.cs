using UnityEngine;

namespace QualeVel.Effects
{
	/// <summary>
	/// Hidden in the shadows: monsters lose track of the actor (Brain, DoorWizard, BossMushroom),
	/// which is drawn half see-through meanwhile.
	/// </summary>
	public class Hidden : Effect
	{
		public Hidden(int _Duration)
		{
			this.Duration = _Duration;
		}

		public override bool Apply(Actor Object)
		{
			Object.pPhysics.Skeleton.ColorRemap = new Color(1f, 1f, 1f, 0.5f);
			return true;
		}

		public override void Remove(Actor Object)
		{
			Object.pPhysics.Skeleton.ColorRemap = Color.white;
		}
	}
}
