namespace QualeVel
{
	/// <summary>
	/// The stages of the Surma cut-scene level: the scene waits until the player comes far
	/// enough into the level, then the chats and the boss follow once.
	/// </summary>
	public enum SurmaSequenceStage
	{
		Start,
		Triggered
	}
}
