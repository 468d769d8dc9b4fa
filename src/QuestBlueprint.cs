namespace QualeVel
{
	/// <summary>
	/// One quest: the dungeon where it leads, which the world map marks with a missive, and the
	/// text shown when it is completed.
	/// </summary>
	public class QuestBlueprint
	{
		public string ID;
		public string Dungeon;
		public string Text;
	}
}
