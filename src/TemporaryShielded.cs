namespace QualeVel
{
	/// <summary>
	/// Blocks every loss of health while it lasts, firing "TemporaryShieldHit" on each blocked hit (Combat).
	/// </summary>
	public class TemporaryShielded : Effect
	{
		public TemporaryShielded(int _Duration)
		{
			this.Duration = _Duration;
		}
	}
}
