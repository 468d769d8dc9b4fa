/*
 * Three actor parts for cheese. The healing part restores 2 health to the first combat-capable
 * actor other than its owner that enters its cell, then destroys its owner. The plain part has no
 * behaviour of its own. The cloud part costs the player 1 health each time they begin a turn in
 * its cell.
 */
using System;
using UnityEngine;
using QualeVel;
using QualeVel.Particles;

namespace QualeVel.Parts
{
	public class GoatCheeseHealing : IPart
	{
		public GoatCheeseHealing()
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
				Actor A = E.GetParameter("Actor") as Actor;
				// The owner entering its own cell is ignored, and actors without Combat can't eat
				// it.
				if (A != this.ParentObject && A.HasPart("Combat"))
				{
					A.PlaySound("slurp");
					A.GetPart<Combat>().Health += 2;
					ParentObject.Destroy();
				}
			}
			return base.FireEvent (E);
		}
	}
	public class GoatCheese : IPart
	{
		public GoatCheese()
		{
		}
		public override void Register (Actor Object)
		{
		}

		public override bool FireEvent (ActorEvent E)
		{
			return base.FireEvent (E);
		}
	}
	public class GoatCheeseCloud : IPart
	{
		public GoatCheeseCloud()
		{
		}
		public override void Register (Actor Object)	
		{
			Object.RegisterPartEvent(this, "ActorBeginingTurnInCell");	
		}
		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "ActorBeginingTurnInCell")
			{
				Actor A = E.GetParameter("Actor") as Actor;
				if (A.IsPlayer())
				{
					SoundManager.PlaySound("Ugh");
					// Only the player is hurt; other actors beginning a turn in the cloud are
					// untouched.
					A.GetPart<Combat>().Health -= 1;	
				}
			}
			return base.FireEvent (E);
		}
	}
}
