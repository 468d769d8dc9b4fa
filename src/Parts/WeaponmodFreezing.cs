namespace QualeVel.Parts
{
	/// <summary>
	/// The freezing weapon mod: what the hero's weapon strikes through an ability or scroll
	/// ("FreezingWeaponTrigger", its Target or the actor in its Cell) is frozen for two turns.
	/// </summary>
	public class WeaponmodFreezing : IPart
	{
		public static string GetText()
		{
			return "Freezes your pitchfork's targets.";
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "FreezingWeaponTrigger");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "FreezingWeaponTrigger")
			{
				Actor Target = E.GetParameter("Target") as Actor;
				Cell C = E.GetParameter("Cell") as Cell;
				if (Target == null && C != null)
				{
					Target = C.CombatObject;
				}
				if (Target != null && !Target.IsPlayer() && !Target.Dead)
				{
					Target.ApplyEffect(new Frozen(2));
				}
			}
			return true;
		}
	}
}
