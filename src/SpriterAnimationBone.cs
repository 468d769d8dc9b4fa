using System;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A bone that plays named animations. A looping animation repeats; any other plays once, calls
	/// its completion delegate and hands over to the bone's idle animation. The art is blank: a bone
	/// with no sprite of its own shows the animation's name as its sprite ("Spriter,name").
	/// </summary>
	public class SpriterAnimationBone : Bone
	{
		/// <summary>
		/// The "Atlas,Sprite" an animation image is drawn with instead of its own.
		/// </summary>
		public class ImageRemapEntry
		{
			public string FullSpritePath;

			public ImageRemapEntry(string _FullSpritePath)
			{
				this.FullSpritePath = _FullSpritePath;
			}
		}

		/// <summary>
		/// The animation playing, a copy of the library's, so AnimateAsLooping can be changed for
		/// this play only.
		/// </summary>
		public SpriterAnimation Animation;

		/// <summary>
		/// The animation this bone returns to after a one-shot; null when it has none.
		/// </summary>
		public string IdleAnimation;

		public Color ColorRemap = Color.white;

		public float Elapsed;

		public bool bFinished;

		private float LastUpdate;

		private Action OnComplete;

		/// <summary>
		/// Set when the object came with a sprite of its own, which then stays as it is.
		/// </summary>
		private bool bOwnSprite;

		public SpriterAnimationBone() : this(new GameObject("SpriterBone"), true)
		{
		}

		/// <summary>
		/// An animation bone on an object already made (a body bone that starts to animate).
		/// </summary>
		public SpriterAnimationBone(GameObject _Object, bool _bFlippable) : base(_Object, _bFlippable)
		{
			this.bOwnSprite = this.BoneObject.GetComponent<exSprite>() != null;
			if (!this.bOwnSprite)
			{
				this.BoneObject.AddComponent<exSprite>();
			}
		}

		public void Play(string Name, bool bLoop, Action _OnComplete)
		{
			SpriterAnimation Data = SpriterAnimationManager.GetAnimation(Name);
			this.Animation = new SpriterAnimation(Data.ID, Data.Length, Data.AnimateAsLooping || bLoop);
			this.Elapsed = 0f;
			this.bFinished = false;
			this.LastUpdate = Time.time;
			this.OnComplete = _OnComplete;
			if (!this.bOwnSprite)
			{
				this.BoneObject.GetComponent<exSprite>().SetSprite("Spriter", Name);
			}
		}

		/// <summary>
		/// Advances the animation by the time since the last update.
		/// </summary>
		public void Update()
		{
			if (this.Animation == null || this.bFinished)
			{
				return;
			}
			this.Elapsed += (Time.time - this.LastUpdate) * 1000f;
			this.LastUpdate = Time.time;
			if (this.Elapsed < this.Animation.Length)
			{
				return;
			}
			if (this.Animation.AnimateAsLooping)
			{
				this.Elapsed = this.Elapsed % this.Animation.Length;
				return;
			}
			// The idle takes over before the delegate runs, so a delegate that starts another
			// animation on this bone keeps it.
			Action Done = this.OnComplete;
			this.OnComplete = null;
			if (this.IdleAnimation != null)
			{
				this.Play(this.IdleAnimation, true, null);
			}
			else
			{
				this.bFinished = true;
			}
			if (Done != null)
			{
				Done();
			}
		}

		public bool IsIdleAnimation()
		{
			return this.Animation == null || this.bFinished || this.Animation.ID == this.IdleAnimation;
		}

		public void UpdateColor()
		{
			if (this.BoneObject != null)
			{
				this.BoneObject.GetComponent<exSprite>().color = this.ColorRemap;
			}
		}

		/// <summary>
		/// Lets go of the bone when its actor is destroyed: the animation stops and the object goes.
		/// </summary>
		public void Release()
		{
			this.Animation = null;
			this.OnComplete = null;
			this.Destroy();
		}
	}
}
