/*
 * A lilypad that, when a combat-capable actor other than itself enters, summons one or two wisps
 * into free walkable cells nearby. The search goes outward ring by ring. The wisp type follows the
 * dungeon difficulty. The wisp sound plays and the lilypad destroys itself, even if no wisp could
 * be placed.
 */
using System;
using UnityEngine;
using QualeVel;
using Wintellect.PowerCollections;


namespace QualeVel.Parts
{
	public class LilypadWisp : IPart
	{
		public LilypadWisp()
		{
		}
		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "ActorEnteredCell");
		}
		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "ActorEnteredCell")
			{
				Actor p = E.GetParameter<Actor>("Actor");
				if (!p.HasPart("Combat"))
				{
					return true;	
				}
				
				
				if (p == ParentObject)
				{
					return true;	
				}
				
				// One or two wisps, except on Savage, where it is always one; Savage wisps are the
				// stronger kind.
				int n = Rules.Random(1, 2);
				if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Savage)
				{
					n = 1;	
				}
				bool done = false;
				// Rings of radius 1 to 8 are searched in turn, each shuffled, so wisps land as
				// close as possible. With no free cell within 8, fewer wisps appear.
				for (int i = 1; i < 9 && !done; i++)
				{
					Cell[] Cells = Algorithms.RandomShuffle(ParentObject.CurrentCell.GetAdjacentCells(i, false));
					foreach (Cell c in Cells)
					{
						if (c.IsUnoccupied() && c.IsWalkable())
						{
							Actor Wisp = null;
							if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Hard)
							{
								Wisp = ActorFactory.CreateActor("Wisp_HARD");
							}
							else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Savage)
							{
								Wisp = ActorFactory.CreateActor("Wisp_SAVAGE");
							}
							else
							{
								// Any difficulty that is neither Hard nor Savage gets the easy
								// wisp.
								Wisp = ActorFactory.CreateActor("Wisp_EASY");
							}
							c.AddActor(Wisp);
							// Each wisp fades in from transparent grey over one unit of time.
							iTween.ColorFrom(Wisp.pPhysics.Skeleton.Bones[0].BoneObject, new Color(0.5f, 0.5f, 0.5f, 0), 1);
							n--;
							if (n <= 0)
							{
								done = true;
								break;	
							}
						}
					}
				}
				Player.PlaySound("wispappear");
				ParentObject.Destroy();
				return true;
			}
			return true;
		}
	}
}
