/*
 * A shrine that fills its cell like a column and, when the player first bumps it, heals the player
 * once. The shrine plays its deactivate animation and freezes its idle. After 0.3 seconds it shows
 * a banner, adds a roll of Health to the player and chains two buff overlay animations. Place
 * scatters actors of a blueprint into empty cells near the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wintellect.PowerCollections;
using QualeVel;


namespace QualeVel.Parts
{
	public class HeartShrine : IPart
	{
		public bool bTriggered = false;
		public int Hearts = 1;
		public string Health = "30-60";
		
		public HeartShrine()
		{
		}
		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "PlayerBumpingCell");
			Object.RegisterPartEvent(this, "EnteredCell");
		}
		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "EnteredCell")
			{
				// Marking the cell as a column wall makes the shrine block its cell like terrain.
				ParentObject.CurrentCell.Wall = (int)Cell.WallType.Column;
				return true;
			}
			if (E.ID == "PlayerBumpingCell")
			{
				// bTriggered makes the blessing happen once; later bumps do nothing but still
				// return true.
				if (!bTriggered)
				{
					ParentObject.PlaySpriterAnimation("shrine/heart_shrine_deactivate");
					ParentObject.SetLongProperty("FreezeIdle", 1);
			        ParentObject.PlaySound("Drums");
					bTriggered = true;
					Player.After(0.3f, () =>
						{
							bool bBuff = true;
							ViewEffects.FloatingBannerText("You are blessed with restored life.", Color.white, new Color(220 / 255f, 1f, 1f));
							// Health is a roll string, 30-60 by default, so the heal varies from
							// use to use.
							Player.GetPart<Combat>().Health += Rules.Roll(Health);
							if (bBuff)
							{
						    	// The end animation starts only from the start animation's
						    	// completion callback, so the two play in sequence.
						    	Player.PlayOneoffOverlayAnimation("buff animation/buff_animation_start", 0, new Vector3(0, 0, -50), () =>
						    	{
									Debug.Log("BuffEnd");
						    	    Player.PlayOneoffOverlayAnimation("buff animation/buff_animation_end", 0.4f, new Vector3(0, 40, 20));
						    	});
							}
						});
				}
				return true;
			}
			return true;
		}
		public void Place(int n, string Blueprint)
		{
			// Candidates are the cells within 7 of the player, shuffled so placement is random.
			List<Cell> l = Player.CurrentCell.GetAdjacentCells(7, false);
			Cell[] Cells = Algorithms.RandomShuffle(l);
			foreach (Cell c in Cells)
			{
				if (c.IsReallyEmpty())
				{
					c.AddActor(ActorFactory.CreateActor(Blueprint));
					// The count drops only after a placement and is checked afterward, so n of 0
					// or less still places one actor. With fewer empty cells than n, only as many
					// actors are placed as there are empty cells.
					n--;
					if (n <= 0)
					{
						return;	
					}
				}
			}
		}
	}
}
