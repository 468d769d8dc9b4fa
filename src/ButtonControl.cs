/*
 * Builds a clickable sprite button from an image name and a command. Create makes the face and
 * sizes the control from the scaled sprite, and Highlight swaps the image before the base handling
 * runs.
 */
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A sprite button: the sprite (Elements["ButtonFace"]) takes the command's name and a collider, and shows
	/// HighlightImage while the button is highlighted and BaseSprite otherwise.
	/// </summary>
	public class ButtonControl : ViewControl
	{
		public string BaseSprite;
		public string HighlightImage;
		string Command;
		float Scale;

		/// <summary>
		/// The one-image form passes the same sprite for both states, so highlighting shows no
		/// visible change.
		/// </summary>
		public ButtonControl(string _Image, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command, float _Scale = 1)
			: this(_Image, _Image, _Anchor, _Offset, _Command, _Scale)
		{
		}

		public ButtonControl(string _Image, string _HighlightImage, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command, float _Scale)
		{
			BaseSprite = _Image;
			HighlightImage = _HighlightImage;
			Anchor = _Anchor;
			Offset = _Offset;
			Command = _Command;
			SelectedCommand = _Command;
			Scale = _Scale;
		}

		public override void Create()
		{
			AddElement("ButtonFace", SpriteManager.Instance.CreateCollidableSprite(BaseSprite), false);
			Elements["ButtonFace"].name = Command;
			Sprite.scale = new Vector2(Scale, Scale);
			Sprite.Commit();
			// Width and Height follow the sprite after scaling: a 32-wide sprite at Scale 2 gives
			// Width 64.
			Width = Sprite.width * Scale;
			Height = Sprite.height * Scale;
		}

		public exSprite Sprite { get { return Elements["ButtonFace"].GetComponent<exSprite>(); } }

		public string Image
		{
			set
			{
				SpriteManager.Instance.SetSprite(Elements["ButtonFace"], value);
			}
		}

		public override void Highlight(bool bEnable, bool bDoSounds = true)
		{
			Image = bEnable ? HighlightImage : BaseSprite;
			base.Highlight(bEnable, bDoSounds);
		}
	}
}
