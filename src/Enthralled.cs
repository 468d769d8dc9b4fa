namespace QualeVel
{
	/// <summary>
	/// A monster under the player's spell: next to the player it does nothing, and it charges nobody
	/// (Brain).
	/// </summary>
	public class Enthralled : Effect
	{
		public Enthralled(int _Duration)
		{
			this.Duration = _Duration;
		}
	}
}
