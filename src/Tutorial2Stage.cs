namespace QualeVel
{
	/// <summary>
	/// The stages of the second tutorial level, in the order Tutorial2Manager steps through
	/// them: walking up to the ambush, waiting once after the ambush chat, then the fight.
	/// </summary>
	public enum Tutorial2Stage
	{
		Start,
		Ambush,
		Fight
	}
}
