/*
 * A mushroom patch that, the first time the player enters its cell, pops out a rolled number of
 * mushroom creatures. They appear in random unoccupied neighbouring cells, with attacks
 * suppressed, and grow from zero scale. The patch itself stays in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QualeVel;
using QualeVel.Particles;
using Wintellect.PowerCollections;

namespace QualeVel.Parts
{
	public class MushroomPatch : IPart
	{
		public bool Fired = false;
		public string Creature = "MushroomGuy";
		public string Number = "1d3";
		public MushroomPatch()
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
				// don't reward foolishness! fire this only when a player enters!
				Actor p = E.GetParameter("Actor") as Actor;
				// Fired makes this happen once per patch; entries by other actors do nothing.
				if (!Fired && p.IsPlayer())
				{
					p.DelayInput = 1;
					Fired = true;
					SoundManager.PlaySound("Popping");
					List < Cell > l = ParentObject.CurrentCell.GetAdjacentCells();
					Cell[] Cells = Algorithms.RandomShuffle(l);
					// Number defaults to "1d3"; with fewer free neighbours than rolled, only as
					// many mushrooms appear as there are free cells.
					int n = Rules.Roll(Number);
					foreach (Cell c in Cells)
					{
						if (c.IsUnoccupied())
						{
							Actor Mushroom = c.AddActor(ActorFactory.CreateActor(Creature));
							Mushroom.GetPart<Brain>().bAttackSurpressed = true;
							AdventureController.Controller.AddActiveActor(Mushroom, true);
							LeanTween.scalefrom(Mushroom.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0), 1);
							n--;
							if (n <= 0)
							{
								// Returns as soon as the count is reached, so base.FireEvent is
								// skipped in that case.
								return true;
							}
						}
					}
				}
			}
			// Reached when the player isn't entering, the patch has already fired, or free cells
			// ran out before the count.
			return base.FireEvent (E);
		}

	}
}
