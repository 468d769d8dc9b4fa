using System;
using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// Plays one animation on its actor after Delay seconds (or, without an animation, waits for
	/// the one its actor is given), then calls AfterAnimation and, unless bHold, destroys the actor.
	/// </summary>
	public class AnimationOneshot : IPart
	{
		public string Animation;
		public float Delay;
		public Action AfterAnimation;
		public bool bHold;
		public bool bFlip;
		private bool bDone = false;

		public AnimationOneshot(string _Animation, float _Delay, Action _AfterAnimation, bool _bHold, bool _bFlip)
		{
			Animation = _Animation;
			Delay = _Delay;
			AfterAnimation = _AfterAnimation;
			bHold = _bHold;
			bFlip = _bFlip;
		}

		public AnimationOneshot(Action _AfterAnimation)
		{
			AfterAnimation = _AfterAnimation;
		}

		public override void Register(Actor Object)
		{
			if (bFlip)
			{
				Object.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Flipped;
			}
		}

		public override void Update()
		{
			if (bDone || ParentObject.bDestroyed)
			{
				return;
			}
			if (Animation != null)
			{
				Delay -= Time.deltaTime;
				if (Delay > 0f)
				{
					return;
				}
				ParentObject.PlaySpriterAnimation(Animation);
				Animation = null;
				return;
			}
			SpriterAnimationBone Bone = ParentObject.pPhysics.Skeleton.Bones[0] as SpriterAnimationBone;
			if (Bone != null && Bone.Animation != null && Bone.IsIdleAnimation())
			{
				bDone = true;
				if (AfterAnimation != null)
				{
					AfterAnimation();
				}
				if (!bHold)
				{
					ParentObject.Destroy();
				}
			}
		}
	}
}
