namespace QualeVel
{
	/// <summary>
	/// One dungeon at one difficulty (Name such as "Woods1_Easy"), as Data/Dungeons describes it:
	/// its title, how many levels deep it goes, the size and look of each level (wall code, floor
	/// image, Map.Builders flags), the encounters that fill its rooms, the boss blueprint of the
	/// last level, the tier of its equipment loot and the jewels for beating it.
	/// </summary>
	public class DungeonBlueprint
	{
		public string Name;
		public string Title;
		public int Levels;
		public int Width;
		public int Height;
		public int Wall;
		public string FloorImage;
		public string Builders;
		public string Monsters;
		public string Features;
		public string Boss;
		public int LootTier;
		public DiceString WinJewel;
	}
}
