namespace QualeVel.Parts
{
	/// <summary>
	/// The flaming weapon mod: where the hero's weapon strikes through an ability or scroll
	/// ("FlamingWeaponTrigger"), the cell bursts into flame and burns what stands in it.
	/// </summary>
	public class WeaponmodFlaming : IPart
	{
		public static string GetText()
		{
			return "Sets your pitchfork's targets ablaze.";
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "FlamingWeaponTrigger");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "FlamingWeaponTrigger")
			{
				Cell C = E.GetParameter("Cell") as Cell;
				if (C != null)
				{
					C.Flames();
					if (C.CombatObject != null && !C.CombatObject.IsPlayer())
					{
						C.CombatObject.GetPart<Combat>().Health -= Rules.Random(1, 2);
					}
				}
			}
			return true;
		}
	}
}
