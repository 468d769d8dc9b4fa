namespace QualeVel
{
	/// <summary>
	/// How a dungeon run ended, as the results screen (DungeonCompleteView.FinishState) shows it.
	/// </summary>
	public enum DungeonFinishState { Won, Lost, Fled }
}
