/*
 * Doubles the Damage parameter of every BeforeDealDamage event the actor fires, subscribing on
 * Register and unsubscribing on Unregister so the doubling ends with the effect.
 */
namespace QualeVel.Parts
{
	/// <summary>
	/// Berserk rage: the actor's melee hits do double damage.
	/// </summary>
	public class Beserk : Effect
	{
		public Beserk(int _Duration)
		{
			this.Duration = _Duration;
		}

		public override void Register(Actor Object)
		{
			Object.RegisterEffectEvent(this, "BeforeDealDamage");
		}

		public override void Unregister(Actor Object)
		{
			Object.UnregisterEffectEvent(this, "BeforeDealDamage");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "BeforeDealDamage")
			{
				// The event's own value is overwritten, so a hit of 5 goes on as 10.
				E.SetParameter("Damage", E.GetParameter<int>("Damage") * 2);
			}
			return true;
		}
	}
}
