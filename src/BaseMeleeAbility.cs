namespace QualeVel
{
	/// <summary>
	/// An attack mode: its button selects it, and the hero's bump attacks use it until another is
	/// chosen. A plain instance is the class's basic attack in ability slot 0.
	/// </summary>
	public class BaseMeleeAbility : BaseAdventuringAbility
	{
		public override string GetName() { return "Attack"; }
		public override string GetCommand() { return "Melee"; }
		public override string GetSprite() { return "AdventureUIAtlas1,icon_skill_melee_highlight"; }
		public override BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.Melee; }

		public override void OnPressed()
		{
			Toggle();
		}
	}
}
