namespace QualeVel
{
	/// <summary>How an ability is used from its button (see the Base*Ability classes).</summary>
	public enum BaseAdventuringAbilityType { None, Melee, Activated, Directional, Targeted }
}
