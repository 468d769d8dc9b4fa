/*
 * When the actor enters a cell, a roll within Chance percent adds an Object actor there unless one
 * is present, and plays the melee animation whenever the roll succeeds.
 */
using System;

namespace QualeVel.Parts
{
	public class Spinner : IPart
	{
		public String Object = "Web";
		public int Chance = 75;
		
		
		public Spinner() : base()
		{
		}


		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "EnteredCell");
		}
		
		
		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "EnteredCell")
			{
				if (Rules.Random(1,100) <= Chance)
				{
					if (!this.ParentObject.CurrentCell.HasActor(this.Object))
					{
						ParentObject.CurrentCell.AddActor(Object);
					}
					ParentObject.PlaySpriterTagAnimation("Animation_Melee");
				}
				return true;
			}

			return base.FireEvent(E);
		}
	}
}
