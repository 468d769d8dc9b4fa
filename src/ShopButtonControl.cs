using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A tab button of a shop sidebar: the tab that is open is drawn pressed (in full colour), the others dimmed.
	/// </summary>
	public class ShopButtonControl : ButtonControl
	{
		public ShopButtonControl(string _Image, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command, float _Scale)
			: base(_Image, _Anchor, _Offset, _Command, _Scale)
		{
		}

		public void SetPressed(bool bPressed)
		{
			Sprite.color = bPressed ? new Color(1, 1, 1, 1) : new Color(0.6f, 0.6f, 0.6f, 1);
		}
	}
}
