namespace QualeVel
{
	/// <summary>
	/// Wrapped up: a cocooned monster charges nobody, monsters do not go after a cocooned player, and any
	/// move breaks it (ActorPhysics, Brain).
	/// </summary>
	public class Cocooned : Effect
	{
		public Cocooned(int _Duration)
		{
			this.Duration = _Duration;
		}
	}
}
