namespace QualeVel
{
	/// <summary>
	/// A shield wall: no health is lost while it lasts (Combat), and DamageReturn times the damage
	/// of a blocked melee hit goes back to the attacker (ActorPhysics). The wall is the named bone
	/// "ShieldWall", which the effect row places over the actor.
	/// </summary>
	public class Shielded : Effect
	{
		public float DamageReturn = 0f;

		public Shielded(int _Duration)
		{
			this.Duration = _Duration;
		}

		public override bool Apply(Actor Object)
		{
			Object.pPhysics.Skeleton.AddNamedBone("ShieldWall", SpriteManager.Instance.CreateSprite("WarriorAbilityAtlas,shield_wall"), false);
			return true;
		}

		public override void Remove(Actor Object)
		{
			Object.pPhysics.Skeleton.DestroyNamedBone("ShieldWall");
		}
	}
}
