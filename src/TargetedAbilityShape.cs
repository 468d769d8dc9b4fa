namespace QualeVel
{
	/// <summary>
	/// The squares the "TargetedAbility" view offers: one cell, a direction, a line from the hero, or
	/// a square of Radius around a cell.
	/// </summary>
	public enum TargetedAbilityShape { Cell, Direction, Line, Square }
}
