/*
 * On death, drops Object actors. A Radius of 0 puts one in the actor's own cell. Any other Radius
 * puts one there and spreads the rest of a rolled Amount over walkable neighbours from
 * GetAdjacentCells(1).
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class SlimeBurst : IPart
	{
		public int Radius;
		public String Amount = "1";
		public String Object = "Slime";
		
		public SlimeBurst() : base()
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
				if (Radius == 0)
				{
					if (this.ParentObject.CurrentCell != null)
					{
						this.ParentObject.CurrentCell.AddActor(ActorFactory.CreateActor(Object));
					}
				}
				else if (this.ParentObject.CurrentCell != null)
				{
					List<Cell> Cells = this.ParentObject.CurrentCell.GetAdjacentCells(1);
					Cell[] ShuffledCells = Algorithms.RandomShuffle(Cells);
					// Leftover counts the spawns still owed after the centre one; with Amount 3,
					// two neighbours get one each. The check comes after each cell, so Amount 1
					// still fills the first shuffled cell if it is walkable.
					int Leftover = Rules.Roll(this.Amount);
					Leftover--;
					this.ParentObject.CurrentCell.AddActor(ActorFactory.CreateActor(Object));
					for (int i = 0; i < ShuffledCells.Length; i++)
					{
						if (ShuffledCells[i].IsWalkable())
						{
							ShuffledCells[i].AddActor(ActorFactory.CreateActor(Object));
							Leftover--;
						}
						if (Leftover <= 0)
						{
							return true;
						}
					}
				}
			}
			return base.FireEvent(E);
		}
	}
}
