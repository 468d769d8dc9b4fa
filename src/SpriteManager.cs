using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Makes the game's sprites: ex2D sprites named "Atlas,Sprite" (each object is named after its sprite),
	/// collidable ones that can be tapped, and plain textured quads (DumbSprite) loaded from Resources.
	/// </summary>
	public class SpriteManager
	{
		static SpriteManager _Instance;

		public static SpriteManager Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new SpriteManager();
				}
				return _Instance;
			}
		}

		GameObject _SpritePrefab;

		/// <summary>
		/// A hidden sprite kept across scenes, to be copied (the particle pool); copies show once their renderer is
		/// turned on.
		/// </summary>
		public GameObject SpritePrefab
		{
			get
			{
				if (_SpritePrefab == null)
				{
					_SpritePrefab = CreateSprite("BaseAtlas1,Blank", exPlane.Anchor.MidCenter, false);
					_SpritePrefab.name = "[SpritePrefab]";
					Object.DontDestroyOnLoad(_SpritePrefab);
				}
				return _SpritePrefab;
			}
		}

		public GameObject CreateSprite(string Sprite, exPlane.Anchor Anchor = exPlane.Anchor.MidCenter, bool bVisible = true)
		{
			GameObject GO = new GameObject(Sprite);
			GO.AddComponent<exSprite>().anchor = Anchor;
			SetSprite(GO, Sprite);
			GO.renderer.enabled = bVisible;
			return GO;
		}

		public GameObject CreateCollidableSprite(string Sprite, exPlane.Anchor Anchor = exPlane.Anchor.MidCenter, bool bVisible = true)
		{
			return MakeCollidable(CreateSprite(Sprite, Anchor, bVisible));
		}

		/// <summary>A map tile: a collidable sprite like any other.</summary>
		public GameObject CreateReusableCollidableSprite(string Sprite, exPlane.Anchor Anchor)
		{
			return CreateCollidableSprite(Sprite, Anchor);
		}

		/// <summary>Gives a sprite, text or border a box collider that keeps to its drawn size.</summary>
		public GameObject MakeCollidable(GameObject GO)
		{
			exCollisionHelper Helper = GO.AddComponent<exCollisionHelper>();
			Helper.autoResizeCollision = true;
			Helper.AddBoxCollider();
			return GO;
		}

		public GameObject CreateDumbSprite(string Path)
		{
			GameObject GO = new GameObject(Path);
			GO.AddComponent<DumbSprite>().LoadImage(Path);
			return GO;
		}

		/// <summary>Shows "Atlas,Sprite" on the object's exSprite.</summary>
		public void SetSprite(GameObject GO, string Sprite)
		{
			int Comma = Sprite.IndexOf(',');
			GO.GetComponent<exSprite>().SetSprite(Comma < 0 ? string.Empty : Sprite.Substring(0, Comma), Sprite.Substring(Comma + 1));
		}

		/// <summary>
		/// Whether a world point falls on the sprite. The atlases carry no alpha here, so every pixel inside the
		/// sprite's rectangle counts as solid.
		/// </summary>
		public static bool PixelPerfectHitTest(Vector2 Point, exSprite Sprite)
		{
			Vector3 P = Sprite.transform.InverseTransformPoint(new Vector3(Point.x, Point.y, Sprite.transform.position.z));
			float W = Sprite.width * Sprite.scale.x * Sprite.ppfScale.x;
			float H = Sprite.height * Sprite.scale.y * Sprite.ppfScale.y;
			int Column = (int)Sprite.anchor % 3;
			int Row = (int)Sprite.anchor / 3;
			float Left = Column == 0 ? 0 : (Column == 1 ? -W / 2 : -W);
			float Bottom = Row == 0 ? -H : (Row == 1 ? -H / 2 : 0);
			return P.x >= Left && P.x <= Left + W && P.y >= Bottom && P.y <= Bottom + H;
		}
	}
}
