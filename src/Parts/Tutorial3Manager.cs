/*
 * Shows the looking-glass tutorial once. Chats point a yellow arrow at the dungeon view's Look
 * button, and closing the second chat removes the arrow and records Tutorial3Complete in
 * preferences.
 */
using System;
using UnityEngine;
using Random=System.Random;

namespace QualeVel.Parts
{
	public class Tutorial3Manager : IPart
	{
		private bool bFired;
		private int Countdown = 1;
		public Tutorial3Manager()
		{
			
		}

		public override void Register(Actor Object)
		{
			// Once the tutorial is recorded as complete, the part registers no events and does
			// nothing.
			if (Rules.GetPrefInt("Tutorial3Complete", 0) > 0)
			{
				return;
			}
			Object.RegisterPartEvent(this, "BeforeWait");
			Object.RegisterPartEvent(this, "BeginTurn");
			Object.RegisterPartEvent(this, "EndTurn");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "BeginTurn")
			{
				if (bFired)
				{
					return true;
				}
				// Countdown starts at 1, so the first BeginTurn only drops it to 0 and the second,
				// at -1, opens the chat. Later turns open the chat again until bFired is set.
				Countdown --;
				if (Countdown < 0)
				{
					ViewManager.Manager.ShowChat("LookingGlassTutorial", null, () => {
						Actor A = ActorFactory.Factory.CreateObject("YellowTutorialArrow");
						GameObject GO = A.GetShell();
						// The arrow is named so that the closing callback can find it with
						// GameObject.Find.
						GO.name = "YellowTutorialArrow";
						GameObject LookButton = ViewManager.Manager["Dungeon"]["Look"].Elements["ButtonFace"];
						if (LookButton == null)
						{
							Debug.LogError("Couldn't find poke");
						}
						GO.transform.position = LookButton.transform.position + new Vector3(-40.0f, -32f, -1f);
						A.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Flipped;
						ViewManager.Manager.ShowChat("LookingGlassTutorialb", null, () => {
							Debug.Log("Destroying");
							// The arrow is destroyed and completion saved only while the arrow
							// still exists.
							if (GameObject.Find("YellowTutorialArrow") != null)
							{
								A.Destroy();
								GameObject.Destroy(GO);
								bFired = true;
								Rules.SetPrefInt("Tutorial3Complete", 1);
							}
						});
					});
				}
				return true;
			}
			return true;
		}
	}
}
