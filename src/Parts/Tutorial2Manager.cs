/*
 * Drives the second tutorial's ambush as a part on an actor. On BeginTurn at cell (6,11), unless
 * Tutorial2_Easy is already won, it widens four slimes' vision, shows the first chat and sets
 * bWaitingToWait. While that flag holds, BeforeMove returns false. The next BeforeWait clears the
 * flag and sets bShowChat1, and the following BeginTurn shows the second chat. Track separately
 * glows the first step of a path toward a given actor on the dungeon view.
 */
using System;
using UnityEngine;
using Random=System.Random;

namespace QualeVel.Parts
{
	public class Tutorial2Manager : IPart
	{
		private Tutorial2Stage _Stage;
		public Actor Sheep;
		public Actor Slime1;
		public Actor Slime2;
		public Actor Slime3;
		public Actor Slime4;
		public Actor Slime5;
		public Actor Door;
		public bool bAmbushTextRead;
		public bool bWaitingToWait;
		public bool bShowChat1;
		/// <summary>
		/// The setter logs each new stage.
		/// </summary>
		public Tutorial2Stage Stage
		{
			get
			{
				return _Stage;
			}
			set
			{
				_Stage = value;
				Debug.Log("SETSTAGE:"+value.ToString());
			}
		}
		public Tutorial2Manager()
		{
			
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "BeforeWait");
			Object.RegisterPartEvent(this, "BeforeMove");
			Object.RegisterPartEvent(this, "BeginTurn");
			Object.RegisterPartEvent(this, "EndTurn");
		}

		public override void Update()
		{
			
		}

		/// <summary>
		/// Marks the parent as having acted this turn and always returns true.
		/// </summary>
		public bool Pass()
		{
			ParentObject.pPhysics.bActed = true;
			return true;
		}

		public void NextStage()
		{
			// Update is empty in this class, so this call only advances and logs the stage.
			Stage++;
			Update();
		}

		public void Track(Actor A)
		{
			// The path runs from the parent's cell to A's cell. An actor with no cell, or an empty
			// path, clears the glow with null.
			FindPath P = new FindPath();
			if (A.CurrentCell != null)
			{
				P.PerformPathfind2(ParentObject.CurrentCell.ParentMap, ParentObject.CurrentCell.x, ParentObject.CurrentCell.y, A.CurrentCell.x, A.CurrentCell.y, ParentObject, true, false, true, null, false);
				if (P.Directions.Count > 0)
				{
					(ViewManager.Manager["Dungeon"] as ViewDungeon).GlowDirection(P.Directions[0]);
				}
				else
				{
					(ViewManager.Manager["Dungeon"] as ViewDungeon).GlowDirection(null);
				}
			}
			else
			{
				(ViewManager.Manager["Dungeon"] as ViewDungeon).GlowDirection(null);
			}
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "BeforeWait")
			{
				if (bWaitingToWait)
				{
					bWaitingToWait = false;
					bShowChat1 = true;
				}
				return true;
			}
			if (E.ID == "BeforeMove")
			{
				if (bWaitingToWait)
				{
					return false;
				}
				return true;
			}
			if (E.ID == "BeginTurn")
			{
				// bAmbushTextRead makes the ambush fire at most once per part. Slime5's vision is
				// left unchanged.
				if (!bAmbushTextRead && !Rules.WonDungeon("Tutorial2_Easy") && ParentObject.CurrentCell.x == 6 && ParentObject.CurrentCell.y == 11)
				{
					Slime1.GetPart<Brain>().VisionRadius = 9;
					Slime2.GetPart<Brain>().VisionRadius = 9;
					Slime3.GetPart<Brain>().VisionRadius = 9;
					Slime4.GetPart<Brain>().VisionRadius = 9;
					ViewManager.Manager.QuickChat("Tutorial2_1", null, false);
					bAmbushTextRead = true;
					bWaitingToWait = true;
				}
				// This check comes after the ambush block, so the second chat waits for a
				// BeginTurn that follows the wait.
				if (bShowChat1)
				{
					bShowChat1 = false;
					ViewManager.Manager.QuickChat("Tutorial2_2", null, false);
				}
				return true;
			}
			return true;
		}
	}
}
