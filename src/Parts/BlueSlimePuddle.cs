/*
 * When a combat-capable actor without the NoSlip tag enters its cell, takes damage rolled from
 * this actor's Slime dice string and the puddle destroys itself.
 */
using System;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class BlueSlimePuddle : IPart
	{
		public BlueSlimePuddle() : base()
		{
		}


		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "ActorEnteredCell");
		}

		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "ActorEnteredCell")
			{
				// Any exception here is caught and discarded, so the event still returns true.
				try
				{
					Actor A = E.GetParameter<Actor>("Actor");
					if (!A.HasPart("Combat"))
					{
						return true;
					}
					if (!A.HasTag("NoSlip"))
					{
						ParentObject.PlaySound("Bubble");
						A.CurrentCell.Bubbles(0);
						String DamageDice = ParentObject.GetPart<Slime>().Damage;
						A.GetPart<Combat>().Health -= Rules.Roll(DamageDice);
						ParentObject.Destroy();
					}
				}
				catch
				{
				}
			}
			return true;
		}
	}
}
