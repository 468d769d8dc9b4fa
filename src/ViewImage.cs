using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// One sprite ("Atlas,Sprite"), kept as Elements["ButtonFace"] and sized by it. With a command the sprite is
	/// also a button: it takes the command's name and a collider.
	/// </summary>
	public class ViewImage : ViewControl
	{
		string StartImage;
		exPlane.Anchor SpriteAnchor;
		float Scale;
		bool bStartEnabled;
		string Command;
		bool bHFlip;

		public ViewImage(string _Image, ViewControlAnchor _Anchor, Vector3 _Offset, float _Scale = 1, bool _bEnabled = false)
			: this(_Image, exPlane.Anchor.MidCenter, _Anchor, _Offset, _bEnabled, _Scale)
		{
		}

		public ViewImage(string _Image, exPlane.Anchor _SpriteAnchor, ViewControlAnchor _Anchor, Vector3 _Offset, bool _bEnabled = false, float _Scale = 1, string _Command = null, bool _bHFlip = false)
		{
			StartImage = _Image;
			SpriteAnchor = _SpriteAnchor;
			Anchor = _Anchor;
			Offset = _Offset;
			bStartEnabled = _bEnabled;
			Scale = _Scale;
			Command = _Command;
			SelectedCommand = _Command;
			bHFlip = _bHFlip;
		}

		public override void Create()
		{
			if (Command == null)
			{
				AddElement("ButtonFace", SpriteManager.Instance.CreateSprite(StartImage, SpriteAnchor), bStartEnabled);
			}
			else
			{
				AddElement("ButtonFace", SpriteManager.Instance.CreateCollidableSprite(StartImage, SpriteAnchor), bStartEnabled);
				Elements["ButtonFace"].name = Command;
			}
			SetScale(Scale, Scale);
			if (bHFlip)
			{
				Sprite.HFlip();
			}
			Width = Sprite.width * Scale;
			Height = Sprite.height * Scale;
		}

		public exSprite Sprite { get { return Elements["ButtonFace"].GetComponent<exSprite>(); } }

		/// <summary>
		/// Shows another sprite. The atlases give no sizes here, so this is the same as SetImageNoSize: the sprite
		/// keeps its size either way.
		/// </summary>
		public string Image { set { SetImageNoSize(value); } }

		public void SetImageNoSize(string _Image)
		{
			SpriteManager.Instance.SetSprite(Elements["ButtonFace"], _Image);
		}

		public void SetScale(float X, float Y)
		{
			Sprite.scale = new Vector2(X, Y);
			Sprite.Commit();
		}
	}
}
