using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A sprite stretched over the whole of its parent (the screen), Z units behind it, drawn at the given alpha
	/// (Elements["ButtonFace"]).
	/// </summary>
	public class ViewBackground : ViewControl
	{
		string Image;
		float Alpha;
		exSprite Face;

		public ViewBackground(string _Image, float _Z, float _Alpha)
		{
			Image = _Image;
			Offset = new Vector3(0, 0, _Z);
			Alpha = _Alpha;
		}

		public override void Create()
		{
			AddElement("ButtonFace", SpriteManager.Instance.CreateSprite(Image), false);
			Face = Elements["ButtonFace"].GetComponent<exSprite>();
			Face.customSize = true;
		}

		public override void Layout()
		{
			Width = Parent.Width;
			Height = Parent.Height;
			Face.width = Width;
			Face.height = Height;
		}

		/// <summary>Showing fades every element in to full alpha; the background goes back to its own.</summary>
		public override void OnShow()
		{
			Face.color = new Color(Face.color.r, Face.color.g, Face.color.b, Alpha);
		}
	}
}
