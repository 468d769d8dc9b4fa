using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The objects an actor (or a wall cell) is drawn with. Bones[0] is the body: a sprite, or a
	/// SpriterAnimationBone once an animation plays. Named bones are overlays (health bars, effect
	/// icons, shadows, other actors' shells). The bones hang under SkeletonRoot at their Offset,
	/// mirrored when Flip is set; a skeleton with bReparent off leaves its bones where they are.
	/// </summary>
	public class Skeleton
	{
		public Actor ParentActor;

		public GameObject SkeletonRoot;

		public List<Bone> Bones = new List<Bone>();

		public Dictionary<string, Bone> NamedBones = new Dictionary<string, Bone>();

		public Dictionary<string, SpriterAnimationBone.ImageRemapEntry> ImageRemap = new Dictionary<string, SpriterAnimationBone.ImageRemapEntry>();

		public bool bReparent = true;

		private Color _ColorRemap = Color.white;

		private bool _Visible = true;

		private SkeletonAnimationFlipSetting _Flip = SkeletonAnimationFlipSetting.Unflipped;

		public Skeleton()
		{
			this.SkeletonRoot = new GameObject("Skeleton");
		}

		public Color ColorRemap
		{
			get
			{
				return this._ColorRemap;
			}
			set
			{
				this._ColorRemap = value;
				foreach (Bone B in this.Bones)
				{
					this.ApplyColor(B);
				}
			}
		}

		public bool Visible
		{
			get
			{
				return this._Visible;
			}
			set
			{
				this._Visible = value;
				foreach (Bone B in this.Bones)
				{
					this.ApplyVisible(B);
				}
				foreach (Bone B in this.NamedBones.Values)
				{
					this.ApplyVisible(B);
				}
			}
		}

		public SkeletonAnimationFlipSetting Flip
		{
			get
			{
				return this._Flip;
			}
			set
			{
				this._Flip = value;
				foreach (Bone B in this.Bones)
				{
					this.PlaceBone(B);
				}
				foreach (Bone B in this.NamedBones.Values)
				{
					this.PlaceBone(B);
				}
			}
		}

		public void AddBone(Bone B)
		{
			this.Attach(B);
			this.ApplyColor(B);
			this.Bones.Add(B);
		}

		/// <summary>
		/// Adds a bone for an object already made and returns its index.
		/// </summary>
		public int AddBone(GameObject Object)
		{
			this.AddBone(new Bone(Object, true));
			return this.Bones.Count - 1;
		}

		/// <summary>
		/// A bone of the same name is replaced.
		/// </summary>
		public Bone AddNamedBone(string Name, GameObject Object, bool bFlippable)
		{
			if (this.NamedBones.ContainsKey(Name))
			{
				this.DestroyNamedBone(Name);
			}
			Bone B = new Bone(Object, bFlippable);
			this.Attach(B);
			this.NamedBones.Add(Name, B);
			return B;
		}

		public bool HasNamedBone(string Name)
		{
			return this.NamedBones.ContainsKey(Name);
		}

		public void DestroyNamedBone(string Name)
		{
			Bone B;
			if (this.NamedBones.TryGetValue(Name, out B))
			{
				this.NamedBones.Remove(Name);
				B.Destroy();
			}
		}

		/// <summary>
		/// Plays the animation named by the owner's blueprint tag; null when the blueprint has no
		/// such tag.
		/// </summary>
		public SpriterAnimationBone PlaySpriterTagAnimation(string TagName, Action OnComplete = null)
		{
			// Actor.InitSkeleton plays the idle as soon as the actor has its object.
			this.LinkRoot();
			if (this.ParentActor == null || !this.ParentActor.HasTag(TagName))
			{
				return null;
			}
			return this.PlaySpriterAnimation(this.ParentActor.GetBlueprint().GetTag(TagName, string.Empty), OnComplete);
		}

		/// <summary>
		/// Plays on the body, which becomes an animation bone (on the same object) if it was a
		/// plain one. The owner's idle animation loops.
		/// </summary>
		public SpriterAnimationBone PlaySpriterAnimation(string Animation, Action OnComplete)
		{
			SpriterAnimationBone B = null;
			if (this.Bones.Count > 0)
			{
				B = this.Bones[0] as SpriterAnimationBone;
			}
			if (B == null)
			{
				if (this.Bones.Count > 0)
				{
					B = new SpriterAnimationBone(this.Bones[0].BoneObject, this.Bones[0].bFlippable);
					B.Offset = this.Bones[0].Offset;
					this.Bones[0] = B;
				}
				else
				{
					B = new SpriterAnimationBone();
					this.Bones.Add(B);
				}
				this.Attach(B);
				this.ApplyColor(B);
			}
			B.IdleAnimation = null;
			if (this.ParentActor != null && this.ParentActor.HasTag("Animation_Idle"))
			{
				B.IdleAnimation = this.ParentActor.GetBlueprint().GetTag("Animation_Idle", string.Empty);
			}
			B.Play(Animation, Animation == B.IdleAnimation, OnComplete);
			return B;
		}

		/// <summary>
		/// A looping animation on a named overlay bone.
		/// </summary>
		public void PlaySpriterAnimationOnNamedBone(string BoneName, string Animation)
		{
			SpriterAnimationBone B = new SpriterAnimationBone();
			if (this.NamedBones.ContainsKey(BoneName))
			{
				this.DestroyNamedBone(BoneName);
			}
			this.Attach(B);
			this.NamedBones.Add(BoneName, B);
			B.Play(Animation, true, null);
		}

		/// <summary>
		/// A looping status overlay, on a named bone called after the animation, at Scale.
		/// </summary>
		public void PlayStatusEffect(string Animation, float Scale)
		{
			this.PlaySpriterAnimationOnNamedBone(Animation, Animation);
			this.NamedBones[Animation].BoneObject.transform.localScale = new Vector3(Scale, Scale, 1f);
		}

		/// <summary>
		/// Once the actor has its object, the root hangs under it and the actor's object is what
		/// moves (with the effect overlays on it); destroying the actor then takes the bones along.
		/// </summary>
		public void SetPosition(Vector3 Position)
		{
			this.LinkRoot();
			if (this.ParentActor != null && this.ParentActor.GO != null)
			{
				this.ParentActor.GO.transform.position = Position;
				return;
			}
			this.SkeletonRoot.transform.position = Position;
		}

		private void LinkRoot()
		{
			if (this.ParentActor != null && this.ParentActor.GO != null && this.SkeletonRoot.transform.parent != this.ParentActor.GO.transform)
			{
				this.SkeletonRoot.transform.parent = this.ParentActor.GO.transform;
				this.SkeletonRoot.transform.localPosition = Vector3.zero;
			}
		}

		public void Destroy()
		{
			foreach (Bone B in this.Bones)
			{
				B.Destroy();
			}
			foreach (Bone B in this.NamedBones.Values)
			{
				B.Destroy();
			}
			this.Bones.Clear();
			this.NamedBones.Clear();
			UnityEngine.Object.Destroy(this.SkeletonRoot);
		}

		public void PlaceBone(Bone B)
		{
			if (!this.bReparent || B.BoneObject == null)
			{
				return;
			}
			bool bMirror = this._Flip == SkeletonAnimationFlipSetting.Flipped && B.bFlippable;
			Vector3 O = B.Offset;
			if (bMirror)
			{
				O.x = -O.x;
			}
			B.BoneObject.transform.localPosition = O;
			exSprite Sprite = B.BoneObject.GetComponent<exSprite>();
			if (Sprite != null && Sprite.isHFlipped != bMirror)
			{
				Sprite.HFlip();
			}
		}

		private void Attach(Bone B)
		{
			B.ParentSkeleton = this;
			if (this.bReparent && B.BoneObject != null)
			{
				B.BoneObject.transform.parent = this.SkeletonRoot.transform;
				this.PlaceBone(B);
			}
			this.ApplyVisible(B);
		}

		/// <summary>
		/// The tint of the body bones; overlays keep their own colours.
		/// </summary>
		private void ApplyColor(Bone B)
		{
			SpriterAnimationBone S = B as SpriterAnimationBone;
			if (S != null)
			{
				S.ColorRemap = this._ColorRemap;
				S.UpdateColor();
			}
			else if (B.BoneObject != null && B.BoneObject.GetComponent<exSprite>() != null)
			{
				B.BoneObject.GetComponent<exSprite>().color = this._ColorRemap;
			}
		}

		/// <summary>
		/// A shell bone shows or hides the actor it stands for.
		/// </summary>
		private void ApplyVisible(Bone B)
		{
			if (B.BoneObject == null)
			{
				return;
			}
			if (B.BoneObject.renderer != null)
			{
				B.BoneObject.renderer.enabled = this._Visible;
			}
			ActorShell Shell = B.BoneObject.GetComponent<ActorShell>();
			if (Shell != null && Shell.A != null)
			{
				Shell.A.Visible = this._Visible;
			}
		}
	}
}
