namespace QualeVel
{
	/// <summary>An ability that acts at once when its button is pressed.</summary>
	public class BaseActivatedAbility : BaseAdventuringAbility
	{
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
	}
}
