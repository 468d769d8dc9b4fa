/*
 * Makes a pack of monsters burrow and then resurface beside the player. When one member is
 * destroyed, nearby members with the same blueprint and the same SpawnBatch property are moved
 * from Normal to Triggered. BeforeBeginTurn is handled for both the owner and the Player, so the
 * state moves forward on either one's turn. A Triggered monster waits while FreezeAnimation is
 * positive, then leaves its cell, shrinks, hides and sets TurnsLeft to 5. A Burrowed monster
 * spends turns counting down, and once below zero it reappears in the free walkable cell nearest
 * the player.
 */
using System;
using System.Collections.Generic;
using QualeVel.Particles;

namespace QualeVel.Parts
{
	public enum BurrowSpawnPackState
	{
		Normal,
		Triggered,
		Burrowed,
	}

	public class BurrowSpawnPack : IPart
	{
		public BurrowSpawnPackState State;
		public bool bTriggered = false;
		/// <summary>
		/// The starting value only matters if the part begins Burrowed, because triggering resets
		/// it to 5.
		/// </summary>
		public int TurnsLeft = 3;

		public BurrowSpawnPack()
		{
		}

		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "BeforeBeginTurn");
			// Subscribes to the Player's turn events as well. Both Unregister and the Destroyed
			// handler drop this subscription so a removed monster stops reacting.
			Player.RegisterPartEvent(this, "BeforeBeginTurn");
			Object.RegisterPartEvent(this, "Destroyed");
		}

		public override void Unregister (Actor Object)
		{
			Player.UnregisterPartEvent(this, "BeforeBeginTurn");
		}

		public void Trigger()
		{
			// Only a Normal pack member can be triggered, so repeated triggers never restart a
			// burrow that is already under way.
			if (State == BurrowSpawnPackState.Normal)
			{
				State = BurrowSpawnPackState.Triggered;
			}
		}

		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "Destroyed")
			{
				if (ParentObject.CurrentCell != null)
				{
					//Wake nearby same batch monsters
					List<Cell> Cells = new List<Cell>();
					// Fills Cells with the cells returned for distance 7. The test below picks out
					// living pack members from the same batch, and each must carry this part for
					// Trigger to be called.
					ParentObject.CurrentCell.GetAdjacentCells(7, Cells);
					foreach (Cell C in Cells)
					{
						if (C.CombatObject != null && C.CombatObject != ParentObject && C.CombatObject.Blueprint == ParentObject.Blueprint && C.CombatObject.GetProperty("SpawnBatch", string.Empty) == ParentObject.GetProperty("SpawnBatch", string.Empty))
						{
							//Enrage them
							C.CombatObject.GetPart<BurrowSpawnPack>().Trigger();
						}
					}
				}
				// The Player subscription would outlive this actor otherwise.
				Player.UnregisterPartEvent(this, "BeforeBeginTurn");
				return true;
			}

			if (E.ID == "BeforeBeginTurn")
			{
				if (ParentObject.Dead)
				{
					//Oops
					return true;
				}
				if (State == BurrowSpawnPackState.Burrowed)
				{
					// Each burrowed turn is spent, and TurnsLeft drops once per BeforeBeginTurn
					// event. From 5, the sixth event brings it to -1 and starts the pop-out
					// search.
					ParentObject.pPhysics.bActed = true;
					TurnsLeft--;

					if (TurnsLeft < 0 && Player.CurrentCell != null)
					{
						//Can we pop out near the player?
						for (int i = 0; i < 7; i++)
						{
							List<Cell> Cells = new List<Cell>();
							Player.CurrentCell.GetAdjacentCells(i, Cells);
							foreach (Cell C in Cells)
							{
								if (C.IsWalkable() && C.CombatObject == null)
								{
									//Pop out here!
									C.AddActor(ParentObject);
									ParentObject.pPhysics.HurryWalk();
									// Grows from the zero scale the burrowing left to full size, to make the
									// pop-out visible.
									LeanTween.scale(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject, new UnityEngine.Vector3(1f, 1f, 1f), 1f);
									State = BurrowSpawnPackState.Normal;
									SoundManager.PlaySound("Popping");
									return true;
								}
							}
						}
					}
				}
				else if (State == BurrowSpawnPackState.Triggered)
				{
					//Wait here for another animation to finish
					if (ParentObject.FreezeAnimation > 0)
					{
						ParentObject.pPhysics.bActed = true;
						return true;
					}

					//Get triggered!
					ParentObject.pPhysics.bActed = true;
					State = BurrowSpawnPackState.Burrowed;

					if (ParentObject.CurrentCell != null)
					{
						SoundManager.PlaySound("poof");
						ParentObject.CurrentCell.RemoveActor(ParentObject);
						// CurrentCell is cleared after removal, so later code that checks it sees
						// no cell until AddActor puts the monster back.
						ParentObject.CurrentCell = null;
					}

					// Shrinks the first bone to zero in x and y over 0.21 s. It is hidden at 0.2
					// s, just before the tween ends.
					LeanTween.scale(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject, new UnityEngine.Vector3(0f, 0f, 1f), 0.21f, LeanTweenType.easeInOutQuart);
					ParentObject.After(0.2f, delegate
					             {
						ParentObject.Visible = false;
					});

					TurnsLeft = 5;
				}
			}

			return true;
		}
	}
}
