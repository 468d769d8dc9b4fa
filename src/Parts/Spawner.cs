/*
 * Spawns Creature actors next to its actor while the player is within 7 cells and the actor is
 * visible and not frozen. Count is a turn countdown: -1 means not yet rolled, and EnteredCell
 * rolls it from Delay. Each qualifying BeginTurn lowers it, and once it drops below zero the part
 * spawns and rolls it again.
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using QualeVel;
namespace QualeVel.Parts
{
	public class Spawner : IPart
	{
		public String Creature = "MushroomGuy";
		public String Delay = "1d3";
		public String Number = "1";
		public int Count = -1;
		
		
		public Spawner() : base()
		{
		}


		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "BeginTurn");
			Object.RegisterPartEvent(this, "EnteredCell");
		}

		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "EnteredCell")
			{
				if (Count == -1)
				{
					Count = Rules.Roll(this.Delay);
				}
				return true;
			}

			if (E.ID == "BeginTurn")
			{
				try
				{
					if (this.ParentObject.CurrentCell != null)
					{
						if (Player.CurrentCell != null)
						{
							if (ParentObject.Visible)
							{
								if (ParentObject.CellDistanceTo(Player) <= 7)
								{
									if (!ParentObject.HasEffect("Frozen"))
									{
										Count--;
										// The spawn fires when Count goes below zero, so a Delay
										// roll of 2 spawns on the third qualifying turn.
										if (Count < 0)
										{
											Count = Rules.Roll(this.Delay);
											SoundManager.PlaySound("Popping");
											List<Cell> Cells = ParentObject.CurrentCell.GetAdjacentCells();
											Cell[] ShuffledCells = Algorithms.RandomShuffle(Cells);
											LeanTween.finish(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject);
											LeanTween.punchscale(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject,new UnityEngine.Vector3(0.45f,0.45f),0.95f);
											LeanTween.punchrotate(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject,4.0f,0.95f);
											int N = Rules.Roll(this.Number);
											foreach (Cell c in ShuffledCells)
											{
												if (c.IsUnoccupied())
												{
													// Each new actor is made active, walks to the
													// spawner's position and back at a hurried speed,
													// and scales up from zero.
													Actor newActor = c.AddActor(ActorFactory.CreateActor(this.Creature));
													AdventureController.Controller.AddActiveActor(newActor,true);
													UnityEngine.Vector3 OldPosition = newActor.WorldPosition;
													newActor.WalkTo(this.ParentObject.WorldPosition);
													newActor.pPhysics.HurryWalkSpeed = 150.0f;
													newActor.WalkTo(OldPosition);
													LeanTween.scalefrom(newActor.pPhysics.Skeleton.SkeletonRoot,new UnityEngine.Vector3(0,0,1),0.25f);
													N--;
													// Stops after the rolled Number of actors; if free
													// cells run out first, fewer are spawned.
													if (N <= 0)
													{
														return true;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					// Errors are logged, and the event still reaches base.FireEvent.
					UnityEngine.Debug.LogError("Error during spawner BeginTurn: " + e.ToString());
				}
			}

			return base.FireEvent(E);
		}
	}
}
