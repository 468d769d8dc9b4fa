namespace QualeVel.Parts
{
	/// <summary>
	/// Marks a poisonous biter: each of its melee hits poisons the target (ActorPhysics.OnMeleeHit).
	/// </summary>
	public class PoisonMelee : IPart
	{
	}
}
