namespace QualeVel
{
	/// <summary>
	/// How a dungeon run ended, as the results screen (DungeonCompleteView.bWon) shows it.
	/// </summary>
	public enum DungeonFinishState { Won, Lost, Fled }
}
