/*
 * Shows a before-and-after reward: two cards side by side, each with an image and a tiny caption,
 * an arrow between them, an unlocked lock icon above the right card, and a button below that sends
 * the given command. The constructor only stores its arguments, and Create reads them to build the
 * child controls. Create must therefore run before Highlight, which looks up the Button child and
 * lights it together with the whole control.
 */
using System;
using UnityEngine;

namespace QualeVel
{
	class RewardUnlockControl : ViewControl
	{
		private string LeftImage;
		private string RightImage;
		private string LeftText;
		private string RightText;
		private string ButtonText;
		private string Command;
		/// <summary>
		/// Button width passed to the ViewGenericButton in Create; the constructor replaces this
		/// initial 290 with WidthAdjustment.
		/// </summary>
		private int _WidthOverride = 290;
		public RewardUnlockControl(string _LeftImage, string _LeftText, string _RightImage, string _RightText, ViewControlAnchor _Anchor, Vector3 _Offset, string _ButtonText, string _Command, int WidthAdjustment = 290)
		{
			SelectedCommand = _Command;
			_WidthOverride = WidthAdjustment;
			Anchor = _Anchor;
			Offset = _Offset;
			Command = _Command;
			LeftImage = _LeftImage;
			RightImage = _RightImage;
			LeftText = _LeftText;
			RightText = _RightText;
			ButtonText = _ButtonText;
			Width = 1;
			Height = 1;
		}
		public override void Create()
		{
			AddChild("LeftCard", new ViewImage("TownUIAtlas1,class_card", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(-130, 0, 10)));
			AddChild("LeftImage", new ViewImage(LeftImage, exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(-130, 16, 8)));
			AddChild("LeftText", new ViewLabel(LeftText, ViewLabelSize.Tiny, ViewControlAnchor.MidCenter, new Vector3(-130, 116, 8)));

			AddChild("Arrow", new ViewImage("TownUIAtlas1,white_arrow", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(-18, 0, 12)));
			AddChild("RightCard", new ViewImage("TownUIAtlas1,class_card", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(130, 0, 10)));
			AddChild("RightImage", new ViewImage(RightImage, exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(130, 16, 8)));
			AddChild("RightText", new ViewLabel(RightText, ViewLabelSize.Tiny, ViewControlAnchor.MidCenter, new Vector3(130, 116, 8)));
			if (Rules.IsSmallFormFactor())
			{
				// Widens the button on small form factors, so 290 becomes 365; the field itself
				// grows, so each further Create call adds another 75.
				_WidthOverride += 75;
			}
			AddChild("Lock", new ViewImage("TownUIAtlas1,unlocked", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(130, 200, 10)));
			AddChild("Button", new ViewGenericButton(ButtonText, _WidthOverride, 100, ViewControlAnchor.MidCenter, new Vector3(0, -240, 0), Command, String.Empty, true));
		}
		public override void Highlight(bool bEnable, bool bDoSounds = true)
		{
			this["Button"].Highlight(bEnable, bDoSounds);
			base.Highlight(bEnable, bDoSounds);
		}
	}
}
