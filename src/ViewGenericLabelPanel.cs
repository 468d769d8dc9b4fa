/*
 * Draws a bordered frame at the size given to the constructor, with a medium caption centred on
 * it; the frame's size never follows the caption's length.
 */
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A caption centred on a frame of the given size.
	/// </summary>
	public class ViewGenericLabelPanel : ViewControl
	{
		string Caption;

		public ViewGenericLabelPanel(string _Text, int _Width, int _Height, ViewControlAnchor _Anchor, Vector3 _Offset)
		{
			Caption = _Text;
			Width = _Width;
			Height = _Height;
			Anchor = _Anchor;
			Offset = _Offset;
		}

		public override void Create()
		{
			// The border is stretched to Width and Height, which the constructor set before Create
			// runs.
			AddElement("Image", AssetManager.NewBorder("Prefabs/GenericLabelPanel"), false);
			Elements["Image"].GetComponent<exSpriteBorder>().width = Width;
			Elements["Image"].GetComponent<exSpriteBorder>().height = Height;
			AddChild("Text", new ViewLabel(Caption, ViewLabelSize.Medium, ViewControlAnchor.MidCenter, new Vector3(0, 0, -1)));
		}
	}
}
