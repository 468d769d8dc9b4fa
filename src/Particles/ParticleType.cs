namespace QualeVel.Particles
{
	/// <summary>
	/// How a particle moves, one value for each of ParticleManager's Add calls.
	/// </summary>
	public enum ParticleType
	{
		Gore,
		Spliner,
		SplinerUnhinged,
		FreeSpliner,
		Graviton,
		Projectile
	}
}
