/*
 * A lilypad that sends a combat-capable actor entering it to a random other teleport lilypad on
 * the map. If a combat object already stands there, that occupant is moved back to this lilypad's
 * cell, so the two swap places. A static flag shared by all teleport lilypads blocks nested
 * teleports while actors are being moved. A try/finally always clears the flag again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QualeVel;
using Wintellect.PowerCollections;

namespace QualeVel.Parts
{
	public class LilypadTeleport : IPart
	{
		/// <summary>
		/// Static, so the guard covers every teleport lilypad at once, not just this instance.
		/// </summary>
		static bool bTeleportHappening = false;
		
		public LilypadTeleport()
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
				
      			// Any entry event that arrives while a move is in progress is passed through
      			// without teleporting.
      			if (bTeleportHappening)
      			{
      			    return true;
      			}
				try
				{
					Actor p = E.GetParameter<Actor>("Actor");
					if (!p.HasPart("Combat"))
					{
					    return true;	
					}
				
					
					
					bTeleportHappening = true;
					
					List<Cell> l = new List<Cell>();
					// Scans every map cell for teleport lilypads other than this one whose combat
					// object isn't the entering actor.
					for (int i = 0; i < ParentObject.CurrentCell.ParentMap.Width; i++)
					{
						for (int j = 0; j < ParentObject.CurrentCell.ParentMap.Height; j++)
						{
							if (ParentObject.CurrentCell.ParentMap.Cells[i,j].HasActor("LilypadTeleport") && ParentObject.CurrentCell.ParentMap.Cells[i,j] != ParentObject.CurrentCell && 
								ParentObject.CurrentCell.ParentMap.Cells[i,j].CombatObject != p)
							{
								l.Add(ParentObject.CurrentCell.ParentMap.Cells[i,j]);
							}
						}
					}
					// With no other lilypad, nothing happens and the actor stays put.
					if (l.Count < 1)
					{
					    bTeleportHappening = false;
						return true;	
					}
					Cell[] Cells = Algorithms.RandomShuffle(l);
					// An occupied destination is swapped: its occupant comes here first, then the
					// entering actor takes its place.
					if (Cells[0].CombatObject != null)
					{
						ParentObject.CurrentCell.AddActor(Cells[0].CombatObject);
						Cells[0].AddActor(E.GetParameter<Actor>("Actor"));
						// The actor is marked as having acted, hurried through its walk, and
						// snapped from flattened scale, with zero duration.
						E.GetParameter<Actor>("Actor").pPhysics.bActed = true;
						E.GetParameter<Actor>("Actor").pPhysics.HurryWalk();
						iTween.ScaleFrom(E.GetParameter<Actor>("Actor").pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1), 0);
						AdventureController.Controller.Player.PlaySound("teleport");
						ParentObject.CurrentCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0, new Vector3(0, -54, -100));
						bTeleportHappening = false;
						// A teleport returns false; every other path returns true.
						return false;
					}
					else
					{	
						Cells[0].AddActor(E.GetParameter<Actor>("Actor"));
						E.GetParameter<Actor>("Actor").pPhysics.bActed = true;
						E.GetParameter<Actor>("Actor").pPhysics.HurryWalk();
						iTween.ScaleFrom(E.GetParameter<Actor>("Actor").pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1), 0);
						AdventureController.Controller.Player.PlaySound("teleport");
						ParentObject.CurrentCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0, new Vector3(0, -54, -100));
						bTeleportHappening = false;
						return false;
					}
				
				}
				catch (Exception)
				{
					
				}
				finally
				{
				    // Runs even if the actor lookup or a move throws. The exception itself is
				    // swallowed, and the method falls through to return true.
				    bTeleportHappening = false;
				}
				return true;
			}
			return true;
		}
	}
}
