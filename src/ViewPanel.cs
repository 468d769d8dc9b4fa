using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A container of controls: the root panel of every View, and a scrolling area. Scrolling moves the panel, and
	/// so every child, up by ScrollY, which stays between ScrollMin and ScrollMax.
	/// </summary>
	public class ViewPanel : ViewControl
	{
		public ViewPanelScrolling Scrolling = ViewPanelScrolling.None;
		public float ScrollMin;
		public float ScrollMax;
		/// <summary>When above 0, a finished scroll comes to rest on a multiple of this.</summary>
		public float ScrollSnapY;
		public float ScrollY;
		/// <summary>True while a finger drags the panel.</summary>
		public bool BeingScrolled;

		public ViewPanel()
		{
		}

		public ViewPanel(ViewPanelScrolling _Scrolling, ViewControlAnchor _Anchor)
		{
			Scrolling = _Scrolling;
			Anchor = _Anchor;
		}

		public void BeginScroll(Vector2 FingerPos)
		{
			BeingScrolled = true;
		}

		public void EndScroll()
		{
			BeingScrolled = false;
			Scroll(0, 0, true);
		}

		/// <summary>
		/// Scrolls by Y (up is positive; a vertical panel ignores X), within ScrollMin..ScrollMax. bSnap rests the
		/// result on a multiple of ScrollSnapY.
		/// </summary>
		public void Scroll(float X, float Y, bool bSnap)
		{
			float NewY = ScrollY + Y;
			if (bSnap && ScrollSnapY > 0)
			{
				NewY = Mathf.Round(NewY / ScrollSnapY) * ScrollSnapY;
			}
			NewY = Mathf.Clamp(NewY, ScrollMin, ScrollMax);
			Offset.y += NewY - ScrollY;
			ScrollY = NewY;
			InternalLayout();
		}

		/// <summary>Pushes the panel on by Y, as the results screen does each frame until the player scrolls.</summary>
		public void VScrollForce(float Y)
		{
			Scroll(0, Y, false);
		}
	}
}
