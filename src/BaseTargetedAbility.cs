namespace QualeVel
{
	/// <summary>
	/// Press the button, then pick squares in the "TargetedAbility" view; the view calls the
	/// delegate from GetOnSelected with the chosen cell.
	/// </summary>
	public class BaseTargetedAbility : BaseAdventuringAbility
	{
		public virtual int GetRange() { return 0; }
		public virtual int GetRadius() { return 0; }
		public virtual TargetedAbilityShape GetShape() { return TargetedAbilityShape.Cell; }
		public virtual ViewTargetedAbility._OnSelected GetOnSelected() { return null; }
		public override BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.Targeted; }

		public override void OnPressed()
		{
			if (!CanUse())
				return;
			ViewTargetedAbility V = AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility;
			V.Range = GetRange();
			V.Radius = GetRadius();
			V.Shape = GetShape();
			V.OnSelected += GetOnSelected();
			AdventureController.Controller.SelectDefaultMelee();
			AdventureController.Controller.Views.SetView("TargetedAbility");
		}
	}
}
