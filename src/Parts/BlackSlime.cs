/*
 * Turns this slime into its grown form after a fixed number of its own turns. Each turn lowers
 * Count once; at zero it spawns the difficulty's grown actor in the same cell, plays a shrinking,
 * fading sprite and destroys itself. Entering a cell makes the actor active so that it gets turn
 * events.
 */
using System;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class BlackSlime : IPart
	{
		public String HardObject = "BigBlackSlime_HARD";
		public String EasyObject = "BigBlackSlime_EASY";
		public String SavageObject = "BigBlackSlime_SAVAGE";
		public int Count = 7;
		
		public BlackSlime() : base()
		{
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this,"EnteredCell");
			Object.RegisterPartEvent(this,"BeginTurn");
			Object.RegisterPartEvent(this,"AITakeAction");
		}

		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "EnteredCell")
			{
				AdventureController.Controller.AddActiveActor(this.ParentObject,true);
			}
			if (E.ID == "BeginTurn" || E.ID == "AITakeAction")
			{
				// BeginTurn and AITakeAction can both arrive in one turn, and bActed lets only the
				// first one count, so Count drops by one per turn.
				if (ParentObject.pPhysics.bActed)
				{
					return true;
				}
				ParentObject.pPhysics.bActed = true;
				Count--;
				// With the default of 7, the seventh counted turn brings Count to 0.
				if (Count <= 0)
				{
					Actor A;
					// With no cell nothing grows, but the fade-out sprite still plays and the
					// actor is still destroyed.
					if (ParentObject.CurrentCell != null)
					{
						A = null;
						// Another combatant in the cell holds growth back; Count stays at or below
						// zero, so the attempt repeats every later turn.
						if (ParentObject.CurrentCell.CombatObject != null && ParentObject.CurrentCell.CombatObject != ParentObject)
						{
							return true;
						}
						if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
						{
							A = ParentObject.CurrentCell.AddActor(this.EasyObject);
						}
						else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Savage)
						{
							A = ParentObject.CurrentCell.AddActor(this.SavageObject);
						}
						else
						{
							A = ParentObject.CurrentCell.AddActor(this.HardObject);
						}
						if (A != null)
						{
							A.SetLongProperty("NoLoot",1);
							LeanTween.scalefrom(A.pPhysics.Skeleton.SkeletonRoot,new UnityEngine.Vector3(0,0,0),0.5f);
						}
						SoundManager.PlaySound("slurp");
					}
					UnityEngine.GameObject go = SpriteManager.Instance.CreateSprite("DungeonAtlas3,BlackSlime");
					go.transform.position = ParentObject.pPhysics.Position;
					Temporary.Add(go,1.0f,0.0f);
					iTween.ScaleTo(go,new UnityEngine.Vector3(0,0,1),1.0f);
					LeanTween.alpha(go,0.0f,1.0f);
					ParentObject.Destroy();
				}
				else
				{
					LeanTween.punchscale(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject,new UnityEngine.Vector3(0.15f,0.15f,1),1.0f);
				}

			}
			return true;
		}
	}
}
