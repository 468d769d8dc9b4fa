using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A panel made from a frame prefab: Elements["Image"] is the frame (with a collider, named after the command
	/// when there is one) and Elements["Text"] a text on it. The frame starts at the given size.
	/// </summary>
	public class ImagePanelControl : ViewControl
	{
		string Prefab;
		string Command;

		public ImagePanelControl(string _Prefab, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command, int _Width = 0, int _Height = 0)
		{
			Prefab = _Prefab;
			Anchor = _Anchor;
			Offset = _Offset;
			Command = _Command;
			Width = _Width;
			Height = _Height;
		}

		public override void Create()
		{
			GameObject Image = AssetManager.NewBorder("Prefabs/" + Prefab);
			if (Command != string.Empty)
			{
				Image.name = Command;
			}
			Image.GetComponent<exSpriteBorder>().width = Width;
			Image.GetComponent<exSpriteBorder>().height = Height;
			AddElement("Image", SpriteManager.Instance.MakeCollidable(Image), false);

			GameObject Text = AssetManager.MediumFontInstance;
			Text.transform.parent = Image.transform;
			Text.transform.localPosition = new Vector3(0, 0, -1);
			AddElement("Text", Text, false);
		}
	}
}
