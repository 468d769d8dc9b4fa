/*
 * Counts down five turns and then replaces its actor with a GreenSlime in the same cell, or with
 * GreenSlime_Hard on any difficulty but Easy; until then each turn plays a small punch-scale
 * pulse.
 */
using System;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class GreenSlime : IPart
	{
		public int Count = 5;
		
		public GreenSlime() : base()
		{
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this,"EnteredCell");
			Object.RegisterPartEvent(this,"BeginTurn");
		}

		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "EnteredCell")
			{
				AdventureController.Controller.AddActiveActor(this.ParentObject,true);
			}
			if (E.ID == "BeginTurn")
			{
				// Every BeginTurn lowers Count, and setting bActed marks the actor's turn as used.
				ParentObject.pPhysics.bActed = true;
				Count--;
				if (Count <= 0)
				{
					if (ParentObject.CurrentCell != null)
					{
						// Any combat object in the cell puts the swap off to a later turn.
						if (ParentObject.CurrentCell.CombatObject != null)
						{
							return true;
						}
						if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
						{
							ParentObject.CurrentCell.AddActor("GreenSlime");
						}
						else
						{
							ParentObject.CurrentCell.AddActor("GreenSlime_Hard");
						}
						SoundManager.PlaySound("slurp");
					}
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
