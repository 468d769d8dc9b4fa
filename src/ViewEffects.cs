using System;
using System.Collections;
using QualeVel.Particles;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Screen and actor effects played over the frame loop: curtains, a shaken view, floating banners, and the
	/// fling, doorway and slime effects on actors.
	/// </summary>
	public static class ViewEffects
	{
		public const float CurtainTime = 0.5f;
		public const float BannerLife = 2.5f;

		static Camera UICamera
		{
			get
			{
				return GameObject.Find("_UICamera").GetComponent<Camera>();
			}
		}

		/// <summary>
		/// Two black curtains grow in from the sides of the screen until they meet; then OnClosed runs. They stay
		/// shut until the scene goes.
		/// </summary>
		public static void CloseCurtains(Action OnClosed)
		{
			Camera UI = UICamera;
			float HalfWidth = UI.orthographicSize * UI.aspect;
			foreach (int Side in new int[] { -1, 1 })
			{
				GameObject Curtain = SpriteManager.Instance.CreateSprite("TownUIAtlas1,BackBlack");
				Curtain.name = "_Curtain";
				exSprite Sprite = Curtain.GetComponent<exSprite>();
				Sprite.anchor = Side < 0 ? exPlane.Anchor.MidLeft : exPlane.Anchor.MidRight;
				Sprite.customSize = true;
				Sprite.width = HalfWidth;
				Sprite.height = UI.orthographicSize * 2f;
				// Just in front of the camera, over every view.
				Curtain.transform.position = UI.transform.position + new Vector3(Side * HalfWidth, 0f, 1f);
				Curtain.transform.localScale = new Vector3(0f, 1f, 1f);
				Hashtable Options = LeanTween.hash("ease", LeanTweenType.linear);
				if (Side > 0 && OnClosed != null)
				{
					Options["onComplete"] = OnClosed;
				}
				LeanTween.scale(Curtain, Vector3.one, CurtainTime, Options);
			}
		}

		/// <summary>
		/// A short swing of the map camera.
		/// </summary>
		public static void ShakeView()
		{
			GameObject MapCamera = GameObject.Find("Main Camera");
			LeanTween.finish(MapCamera);
			LeanTween.punchrotate(MapCamera, 2f, 0.4f);
		}

		public static void FloatingBannerText(string Text)
		{
			Banner(Text);
		}

		public static void FloatingBannerText(string Text, Color TopColor, Color BottomColor)
		{
			exSpriteFont Font = Banner(Text);
			Font.topColor = TopColor;
			Font.botColor = BottomColor;
			Font.Commit();
		}

		/// <summary>
		/// A line of text above the middle of the screen that drifts up and fades out over BannerLife seconds.
		/// </summary>
		static exSpriteFont Banner(string Text)
		{
			Camera UI = UICamera;
			GameObject Banner = AssetManager.MediumFontInstance;
			Banner.name = "_Banner";
			Banner.renderer.enabled = true;
			exSpriteFont Font = Banner.GetComponent<exSpriteFont>();
			Font.anchor = exPlane.Anchor.MidCenter;
			Font.textAlign = exSpriteFont.TextAlign.Center;
			Font.text = Text;
			Font.Commit();
			Banner.transform.position = UI.transform.position + new Vector3(0f, UI.orthographicSize / 3f, 2f);
			LeanTween.moveby(Banner, new Vector3(0f, 100f, 0f), BannerLife);
			LeanTween.alpha(Banner, 0f, BannerLife);
			Temporary.Add(Banner, BannerLife, 0f);
			return Font;
		}

		/// <summary>
		/// The death fling: the actor's bones leave its skeleton and fly apart, spinning and shrinking, so they
		/// outlive the actor when it is destroyed. With bOnlyIfDead a living actor is left alone.
		/// </summary>
		public static void Murder(Actor Target, bool bOnlyIfDead = false)
		{
			if (bOnlyIfDead && !Target.Dead)
			{
				return;
			}
			Fling(Target, "Typical", 1f);
		}

		/// <summary>
		/// The actor's bones spin and shrink away where they stand, as through a door.
		/// </summary>
		public static void Doorway(Actor Target)
		{
			Fling(Target, "Doorway", 1.5f);
		}

		static void Fling(Actor Target, string Style, float Life)
		{
			foreach (Bone B in Target.pPhysics.Skeleton.Bones)
			{
				B.BoneObject.transform.parent = null;
				Murderboat Boat = B.BoneObject.AddComponent<Murderboat>();
				Boat.B = B;
				Boat.Murderstyle = Style;
				Boat.Life = Life;
			}
			Target.pPhysics.Skeleton.Bones.Clear();
		}

		/// <summary>
		/// Droplets of slime in the colour splash out from the actor and land around it.
		/// </summary>
		public static void SlimeSplatter(Actor Target, Color C)
		{
			Vector3 Position = Target.pPhysics.Position;
			for (int i = 0; i < 8; i++)
			{
				ParticleManager.AddGore("BaseAtlas1,splat" + Rules.Random(1, 3) + "grey", 0.5f, Position, 90f, 45, new Vector3(Position.x, Position.y + Rules.Random(-7000, -4000), 0f), Rules.Random(300, 500), 3500f, null, C);
			}
		}
	}
}
