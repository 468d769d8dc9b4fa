namespace QualeVel
{
	/// <summary>An ability that acts at once when its button is pressed.</summary>
	public class BaseActivatedAbility : BaseAdventuringAbility
	{
		public override string GetDescription() { return "Press icon to use."; }
		public override BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.Activated; }

		/// <summary>Does the ability's work and pays its stamina.</summary>
		public virtual bool OnActivated()
		{
			return false;
		}

		public override void OnPressed()
		{
			if (!CanUse())
				return;
			AdventureController.Controller.SelectDefaultMelee();
			OnActivated();
		}

		/// <summary>Puts New on the player, or adds its turns to the effect of that name already on.</summary>
		protected void ApplyOrExtend(string Name, Effect New)
		{
			if (!Player.HasEffect(Name))
			{
				Player.ApplyEffect(New);
			}
			else
			{
				Player.GetEffect(Name).Duration += New.Duration;
				Player.UpdateEffectImages();
			}
		}
	}
}
