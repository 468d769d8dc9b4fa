namespace QualeVel
{
	/// <summary>
	/// Takes one health at the start of each of the actor's turns.
	/// </summary>
	public class Poisoned : Effect
	{
		public Poisoned(int _Duration)
		{
			this.Duration = _Duration;
		}

		public override void Tick()
		{
			if (this.Object.HasPart("Combat"))
			{
				this.Object.GetPart<QualeVel.Parts.Combat>().Health -= 1;
			}
		}
	}
}
