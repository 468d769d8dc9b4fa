/*
 * Builds one row of an input-remapping screen for one input index: a caption from the column 0
 * binding text, then two binding buttons for columns 1 and 2 whose commands carry the column and
 * the index, as in "Command-Remap:2:5".
 */
using System;
using System.Linq;
using UnityEngine;

namespace QualeVel
{
	class InputRemapControl : ViewControl
	{
		public InputRemapControl(int _Item, Vector3 _Offset, float Scale = 1.0f)
		{
			Item = _Item;
			SelectedCommand = "Command-Remap:" + _Item;
			Anchor = ViewControlAnchor.TopLeft;
			Offset = _Offset;
			Height = 60 * Scale;
			Width = 400 * Scale;
			_Scale = Scale;
		}

		private int Item;
		private float _Scale = 1.0f;

		public override void Create()
		{
			string Text = cInput.GetText(Item, 0);
			// Caption text with a "(2)" or "(3)" marker is blanked, and " (1)" is stripped.
			if (Text.Contains("(2)"))
				Text = string.Empty;
			if (Text.Contains("(3)"))
				Text = string.Empty;
			Text = Text.Replace(" (1)", string.Empty);
			AddChild("Text", new ViewLabel(ViewBindingButton.MapReadable(Text), ViewLabelSize.Tiny, ViewControlAnchor.MidLeft, new Vector3(180, 0, 0)));
			(this["Text"] as ViewLabel).Offset -= new Vector3((this["Text"] as ViewLabel).Width, 0, 0);
			AddChild("C1", new ViewBindingButton(cInput.GetText(Item, 1), (int)(220 * _Scale), (int)(55 * _Scale), ViewControlAnchor.MidLeft, new Vector3(210, 0, 0), "Command-Remap:1:" + Item));
			// The second button starts 230*Scale after the first, so it sits at x 440 when Scale
			// is 1.
			AddChild("C2", new ViewBindingButton(cInput.GetText(Item, 2), (int)(220 * _Scale), (int)(55 * _Scale), ViewControlAnchor.MidLeft, new Vector3(210 + (230 * _Scale), 0, 0), "Command-Remap:2:" + Item));
		}
	}
}
