namespace QualeVel.Parts
{
	/// <summary>
	/// Marks the stairs down: the hero bumping into them goes on to the next level (ActorPhysics
	/// sets AdventureController.bLoadNextMap).
	/// </summary>
	public class Stairs : IPart
	{
	}
}
