namespace QualeVel.Parts
{
	/// <summary>
	/// Hasted: the actor moves twice as fast as the others. The turn loop gives it the extra moves.
	/// </summary>
	public class Hasted : Effect
	{
		public Hasted(int _Duration)
		{
			this.Duration = _Duration;
		}
	}
}
