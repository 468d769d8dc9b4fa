using System;
using UnityEngine;
using QualeVel;

namespace QualeVel.Parts
{
	/// <summary>
	/// The Thief's fire trap: the first hostile creature that steps onto its cell is set alight for
	/// Damage, and the trap is used up.
	/// </summary>
	public class FireTrap : IPart
	{
		public string Damage = "6-9";

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "ActorEnteredCell");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "ActorEnteredCell")
			{
				Actor p = E.GetParameter<Actor>("Actor");
				if (p == ParentObject || !p.HasPart("Combat") || !p.IsHostile())
				{
					return true;
				}
				ParentObject.PlaySound("Blast1");
				ParentObject.CurrentCell.Flames();
				p.GetPart<Combat>().Health -= Rules.Roll(Damage);
				ParentObject.Destroy();
			}
			return true;
		}
	}
}
