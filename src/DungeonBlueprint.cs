using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// One dungeon at one difficulty (Name such as "Woods1_Easy"), as Data/Dungeons describes it:
	/// its title, how many levels deep it goes, the size and look of each level (wall code, floor
	/// image, Map.Builders flags), the encounters that fill its rooms, the boss blueprint of the
	/// last level, the tier of its equipment loot and the jewels for beating it.
	/// A scripted dungeon (the tutorials, the council's moot) has one fixed level instead: its
	/// Layout rows, top row first ('#' wall, '.' floor, '@' the hero's start, any other character
	/// the blueprint its Legend gives), and the part its hero carries (PlayerPart), whose fields
	/// named in Fields are given the objects standing on those characters.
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
		public string PlayerPart;
		public List<string> Layout = new List<string>();
		public Dictionary<char, string> Legend = new Dictionary<char, string>();
		public Dictionary<char, string> Fields = new Dictionary<char, string>();
	}
}
