namespace QualeVel
{
	/// <summary>
	/// The player holds monsters under a spell: hostile monsters next to the player do nothing and none
	/// charges the player (Brain).
	/// </summary>
	public class Enthralling : Effect
	{
		public Enthralling(int _Duration)
		{
			this.Duration = _Duration;
		}
	}
}
