/*
 * When its actor is about to die, adds one actor of the Object blueprint to a random empty cell
 * from GetAdjacentCells(6), with a ding, a poof and a smoke puff.
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class GoatBell : IPart
	{
		public String Object = "GoatfolkMauler_Easy";
		
		public GoatBell() : base()
		{
		}


		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this,"BeforeDeath");
		}
		
		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "BeforeDeath")
			{
				if (this.ParentObject.CurrentCell != null)
				{
					List<Cell> Cells = this.ParentObject.CurrentCell.GetAdjacentCells(6);
					Cell[] ShuffledCells = Algorithms.RandomShuffle(Cells);
					// The cells are shuffled, so the first empty one found is a random choice; if
					// none is empty, nothing spawns.
					foreach (Cell c in ShuffledCells)
					{
						if (c.IsReallyEmpty())
						{
							Player.PlaySound("Ding");
							c.AddActor(ActorFactory.CreateActor(Object));
							Player.PlaySound("poof");
							c.PlayOneoffAnimation("blockhead/smoke_puff",0.0f,new UnityEngine.Vector3(0,-24,-100));
							return base.FireEvent(E);
						}
					}
				}
			}
			return base.FireEvent(E);
		}
	}
}
