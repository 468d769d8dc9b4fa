using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A picture loaded from Resources rather than from an atlas (a DumbSprite quad), sized by its texture.
	/// </summary>
	public class DumbImageControl : ViewControl
	{
		string StartImage;

		public DumbImageControl(string _Image, ViewControlAnchor _Anchor, Vector3 _Offset)
		{
			StartImage = _Image;
			Anchor = _Anchor;
			Offset = _Offset;
		}

		public override void Create()
		{
			AddElement("Image", SpriteManager.Instance.CreateDumbSprite(StartImage), false);
			Image = StartImage;
		}

		public string Image
		{
			set
			{
				DumbSprite Sprite = Elements["Image"].GetComponent<DumbSprite>();
				Sprite.LoadImage(value);
				Width = Sprite.Width;
				Height = Sprite.Height;
			}
		}
	}
}
