namespace QualeVel
{
	/// <summary>
	/// Press the button, then a direction: the ability is selected and does its work in
	/// OnBeforeMove when the hero next moves.
	/// </summary>
	public class BaseActivatedDirectionalAbility : BaseAdventuringAbility
	{
		public override BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.Directional; }

		public override void OnPressed()
		{
			Toggle();
		}
	}
}
