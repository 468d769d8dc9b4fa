/*
 * A lilypad that explodes when a combat-capable actor other than itself enters its cell. Flames
 * run out from its cell along each direction in Rules.OrdinalDirections, damaging combat objects
 * on the way, and then the lilypad destroys itself.
 */
using System;
using UnityEngine;
using QualeVel;


namespace QualeVel.Parts
{
	public class LilypadFire : IPart
	{
		public string Damage = "4-7";
		
		public LilypadFire()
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
				if (p == ParentObject)
				{
					return true;	
				}
				if (!p.HasPart("Combat"))
				{
					return true;	
				}
				ParentObject.PlaySound("Blast1");
				// Each ray covers up to 6 cells and stops early at the map edge (null) or at any
				// cell whose wall is neither empty nor a column.
				foreach (string d in Rules.OrdinalDirections)
				{
					Cell c = ParentObject.CurrentCell.GetCellFromDirection(d);
					int Range = 6;
					while (c != null && (c.Wall == (int)Cell.WallType.Empty || c.Wall == (int)Cell.WallType.Column) && Range > 0)
					{
						// Rays start at the neighbouring cell, so this check keeps the lilypad's
						// own cell, where the entering actor stands, from being hit.
						if (c != ParentObject.CurrentCell)
						{
							if (c.CombatObject != null)
							{
								// Each damaged actor gets its own roll of Damage, 4-7 by default.
								c.CombatObject.GetPart<Combat>().Health -= Rules.Roll(Damage);
							}
							c.Flames();
						}
						c = c.GetCellFromDirection(d);
						Range--;
					}
				}
				ParentObject.Destroy();
				return true;
			}
			return true;
		}
	}
}
