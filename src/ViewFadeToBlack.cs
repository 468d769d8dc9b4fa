/*
 * Full-screen view holding one background image, used to fade the screen. Show sets the image,
 * switches to this view, fades the image in and schedules the callback after FadeTime. LeaveView
 * fades the image back out unless the static bSkipUnload flag was set.
 */
using System;
using UnityEngine;

namespace QualeVel
{
	class ViewFadeToBlack : View
	{
		public static bool bSkipUnload = false;
		public ViewFadeToBlack()
		{

		}

		public void Show(System.Action _After, float FadeTime, string BackgroundImage)
		{
			(this["Background"] as ViewImage).Image = BackgroundImage;
			ViewManager.Manager.SetView("FadeToBlack");
			// A negative FadeTime skips the fade-in; otherwise the tween always runs 2 seconds,
			// whatever FadeTime is.
			if (FadeTime >= 0f)
				LeanTween.alphafrom(this["Background"].Elements["ButtonFace"], 0.0f, 2.0f);
			if (_After != null)
				After(FadeTime, _After);
		}
		public override void LeaveView()
		{
			if (!ViewFadeToBlack.bSkipUnload)
			{
				(this["Background"] as ViewImage).Sprite.color = new Color(1, 1, 1, 0);
				this["Background"].SetNoTweenSerious();
				LeanTween.alphafrom(this["Background"].Elements["ButtonFace"], 1.0f, 2.0f);
			}
			else
				this["Background"].SetNoTween();
			// The flag is cleared on every leave, so setting it suppresses only the next fade-out.
			ViewFadeToBlack.bSkipUnload = false;
			base.LeaveView();
		}
		public override void EnterView()
		{
			base.EnterView();
		}
		public override void CreateControls()
		{
			AddControl("Background", new ViewImage("TownUIAtlas1,BackBlack", ViewControlAnchor.MidCenter,
				(new Vector3(0, 0, 200)), 1, false));
			this["Background"].SetNoTween();
		}
	}
}
