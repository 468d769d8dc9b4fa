using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A text in one of the three font sizes (Elements["Text"]); its Width and Height are the text's. With a wrap
	/// width above 0 the text is broken into lines that fit it.
	/// </summary>
	public class ViewLabel : ViewControl
	{
		string StartText;
		ViewLabelSize Size;
		float WrapWidth;

		public ViewLabel(string _Text, ViewLabelSize _Size, ViewControlAnchor _Anchor, Vector3 _Offset, float _WrapWidth = 0)
		{
			StartText = _Text;
			Size = _Size;
			Anchor = _Anchor;
			Offset = _Offset;
			WrapWidth = _WrapWidth;
		}

		public override void Create()
		{
			if (Size == ViewLabelSize.Tiny)
			{
				AddElement("Text", AssetManager.TinyFontInstance, false);
			}
			else if (Size == ViewLabelSize.Small)
			{
				AddElement("Text", AssetManager.SmallFontInstance, false);
			}
			else
			{
				AddElement("Text", AssetManager.MediumFontInstance, false);
			}
			Text = StartText;
		}

		public exSpriteFont Font { get { return Elements["Text"].GetComponent<exSpriteFont>(); } }

		public string Text
		{
			set
			{
				Font.text = WrapWidth > 0 ? ViewChat.ClipText(value, Font, WrapWidth) : value;
				Font.Commit();
				Layout();
			}
		}

		/// <summary>The label is as big as its text.</summary>
		public override void Layout()
		{
			Width = Font.boundingRect.width;
			Height = Font.boundingRect.height;
		}

		/// <summary>Brown text without outline or shadow, for parchment backgrounds.</summary>
		public void SetBrown()
		{
			Font.topColor = new Color(0.5484375f, 0.2828125f, 0.1421875f);
			Font.botColor = Font.topColor;
			Font.useOutline = false;
			Font.useShadow = false;
		}
	}
}
