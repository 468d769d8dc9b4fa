/*
 * When the AI is about to act, counts Delay down, except while the player has Hidden. At zero it
 * plays a melee animation and spawns Object in the first fully empty neighbouring cell, taken from
 * a shuffled list. If no neighbour is empty, nothing spawns, but Delay still resets to
 * DelayIncrement plus a random step from -1 to 1.
 */
using System;
using UnityEngine;

namespace QualeVel.Parts
{
	public class DoorWizard : IPart
	{
		public string Object = "GoatDoor";
		public int Delay = 5;
		public int DelayIncrement = 5;

		public DoorWizard()
		{

		}

		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "BeforeAITakeAction");
		}

		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "BeforeAITakeAction" && ParentObject.CurrentCell != null)
			{
				if (Player == null || !Player.HasEffect("Hidden"))
				{
					Delay--;
				}

				if (Delay <= 0)
				{
					//Create a door thing
					Cell[] Adjacents = Wintellect.PowerCollections.Algorithms.RandomShuffle<Cell>(ParentObject.CurrentCell.GetAdjacentCells(1, false));

					foreach (Cell C in Adjacents)
					{
						if (C.IsReallyEmpty())
						{
							ParentObject.PlaySpriterTagAnimation("Animation_Melee");

							Actor A = C.AddActor(this.Object);
							A.PlaySound("teleport");

							break;
						}
					}
					
					Delay = this.DelayIncrement + Rules.Random(-1, 1);
					ParentObject.pPhysics.bActed = true;

					// The turn is marked as spent, and false is returned to whoever fired
					// BeforeAITakeAction.
					return false;
				}
			}
			return true;
		}
	}
}
