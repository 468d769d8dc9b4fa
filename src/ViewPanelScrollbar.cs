using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A bar beside a scrolling panel, Length units long: its knob runs from the top of the bar to the bottom as the
	/// panel scrolls from ScrollMin to ScrollMax.
	/// </summary>
	public class ViewPanelScrollbar : ViewControl
	{
		ViewPanel Target;

		public ViewPanelScrollbar(ViewPanel _Target, ViewControlAnchor _Anchor, Vector3 _Offset, int _Length)
		{
			Target = _Target;
			Anchor = _Anchor;
			Offset = _Offset;
			Height = _Length;
		}

		public override void Create()
		{
			AddElement("Bar", SpriteManager.Instance.CreateSprite("BaseAtlas1,scrollbar", exPlane.Anchor.MidCenter, false), false);
			exSprite Bar = Elements["Bar"].GetComponent<exSprite>();
			Bar.customSize = true;
			Bar.height = Height;
			Width = Bar.width;

			AddElement("Knob", SpriteManager.Instance.CreateSprite("BaseAtlas1,scrollbar_knob", exPlane.Anchor.MidCenter, false), false);
			Elements["Knob"].transform.parent = Elements["Bar"].transform;
		}

		public override void Update()
		{
			float Range = Target.ScrollMax - Target.ScrollMin;
			float Part = Range > 0 ? (Target.ScrollY - Target.ScrollMin) / Range : 0;
			float Travel = Height - Elements["Knob"].GetComponent<exSprite>().height;
			Elements["Knob"].transform.localPosition = new Vector3(0, Travel / 2 - Part * Travel, -1);
		}
	}
}
