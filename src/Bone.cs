using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// One object of a skeleton: a sprite, a text or another actor's shell, held at Offset from the
	/// skeleton's root.
	/// </summary>
	public class Bone
	{
		public GameObject BoneObject;

		public Skeleton ParentSkeleton;

		/// <summary>
		/// A flippable bone is mirrored with its skeleton.
		/// </summary>
		public bool bFlippable = true;

		private Vector3 _Offset = Vector3.zero;

		public Bone()
		{
			this.BoneObject = new GameObject("Bone");
		}

		public Bone(GameObject _Object, bool _bFlippable)
		{
			this.BoneObject = _Object;
			this.bFlippable = _bFlippable;
		}

		/// <summary>
		/// A sprite bone. A clickable one gets a collider and a HitTestTag naming its actor, so a
		/// tap finds the actor.
		/// </summary>
		public Bone(string Atlas, string Sprite, bool _bFlippable, Actor Parent, bool bClickable, bool bReusable)
		{
			this.bFlippable = _bFlippable;
			if (bClickable)
			{
				this.BoneObject = SpriteManager.Instance.CreateCollidableSprite(Atlas + "," + Sprite);
				this.BoneObject.AddComponent<HitTestTag>().ParentActor = Parent;
			}
			else
			{
				this.BoneObject = SpriteManager.Instance.CreateSprite(Atlas + "," + Sprite);
			}
		}

		public Vector3 Offset
		{
			get
			{
				return this._Offset;
			}
			set
			{
				this._Offset = value;
				if (this.ParentSkeleton != null)
				{
					this.ParentSkeleton.PlaceBone(this);
				}
			}
		}

		public virtual void Destroy()
		{
			if (this.BoneObject != null)
			{
				Object.Destroy(this.BoneObject);
			}
		}
	}
}
