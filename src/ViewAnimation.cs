using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A sprite animation named "clip/animation", whose frames are in the blockhead_animation atlas as
	/// "clip_animation" (the atlases have a single frame here). With a command it is also a button.
	/// </summary>
	public class ViewAnimation : ViewImage
	{
		public ViewAnimation(string _Animation, string _Command, ViewControlAnchor _Anchor, Vector3 _Offset, bool _bEnabled = false)
			: base("blockhead_animation," + _Animation.Replace('/', '_'), exPlane.Anchor.MidCenter, _Anchor, _Offset, _bEnabled, 1, _Command)
		{
		}
	}
}
