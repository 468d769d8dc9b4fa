using System;
using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// Lays out one level of a dungeon on a Map before Map.Create draws it: walls of the dungeon's
	/// wall code everywhere, rooms carved out and joined by corridors, the room contents as cell
	/// startup objects (monsters rolled from the dungeon's encounter and up to two of its
	/// features), the stairs down in the last room, or the dungeon's boss there on the last level.
	/// A scripted dungeon's level is laid out as its layout draws it.
	/// </summary>
	public static class LevelBuilder
	{
		/// <summary>
		/// Fills the map and returns the cell the hero starts on.
		/// </summary>
		public static Cell Build(Map M, DungeonBlueprint D, int Level)
		{
			if (D.Layout.Count > 0)
			{
				return BuildLayout(M, D);
			}
			M.Init(D.Width, D.Height);
			M.Depth = Level;
			M.Builders = D.Builders;
			M.FloorImage = D.FloorImage;
			foreach (Cell C in M.AllCells)
			{
				C.Wall = D.Wall;
			}

			int MaxRooms = Math.Max(2, (D.Width * D.Height) / 70);
			for (int Try = 0; Try < 300 && M.Rooms.Count < MaxRooms; Try++)
			{
				int w = Rules.Random(4, 7);
				int h = Rules.Random(4, 7);
				int x = Rules.Random(1, D.Width - w - 1);
				int y = Rules.Random(1, D.Height - h - 1);
				MapRoom Room = new MapRoom();
				Room.LowerLeft = new Vector2i(x, y);
				Room.UpperRight = new Vector2i(x + w - 1, y + h - 1);
				if (Overlaps(M.Rooms, Room))
				{
					continue;
				}
				Carve(M, x, y, Room.UpperRight.x, Room.UpperRight.y);
				M.Rooms.Add(Room);
			}

			for (int i = 1; i < M.Rooms.Count; i++)
			{
				Vector2i From = Center(M.Rooms[i - 1]);
				Vector2i To = Center(M.Rooms[i]);
				Carve(M, Math.Min(From.x, To.x), From.y, Math.Max(From.x, To.x), From.y);
				Carve(M, To.x, Math.Min(From.y, To.y), To.x, Math.Max(From.y, To.y));
			}

			Vector2i StartPos = Center(M.Rooms[0]);
			Cell Start = M.Cells[StartPos.x, StartPos.y];
			MapRoom LastRoom = M.Rooms[M.Rooms.Count - 1];
			Vector2i LastPos = Center(LastRoom);
			if (Level < D.Levels)
			{
				M.Cells[LastPos.x, LastPos.y].StartupObject = "Stairs";
			}
			else
			{
				Fill(M, LastRoom, new List<string> { D.Boss }, Start);
			}

			for (int i = 1; i < M.Rooms.Count; i++)
			{
				if (i < M.Rooms.Count - 1 || Level < D.Levels)
				{
					Fill(M, M.Rooms[i], EncounterManager.Generate(D.Monsters), Start);
				}
				List<string> Features = new List<string>();
				for (int n = Rules.Random(0, 2); n > 0; n--)
				{
					Features.AddRange(EncounterManager.Generate(D.Features));
				}
				Fill(M, M.Rooms[i], Features, Start);
			}

			M.Simplify();
			return Start;
		}

		/// <summary>
		/// A scripted dungeon's one level, cell by cell from its layout.
		/// </summary>
		static Cell BuildLayout(Map M, DungeonBlueprint D)
		{
			M.Init(D.Layout[0].Length, D.Layout.Count);
			M.Depth = 1;
			M.Builders = D.Builders;
			M.FloorImage = D.FloorImage;
			Cell Start = null;
			for (int Row = 0; Row < D.Layout.Count; Row++)
			{
				for (int x = 0; x < M.Width; x++)
				{
					char Code = D.Layout[Row][x];
					Cell C = M.Cells[x, M.Height - 1 - Row];
					if (Code == '#')
					{
						C.Wall = D.Wall;
					}
					else if (Code == '@')
					{
						Start = C;
					}
					else if (D.Legend.ContainsKey(Code))
					{
						C.StartupObject = D.Legend[Code];
					}
				}
			}
			M.Simplify();
			return Start;
		}

		/// <summary>
		/// Once the map is made: the hero of a scripted dungeon takes on its part, and the part's
		/// fields named in the legend are given the objects standing on their characters.
		/// </summary>
		public static void Script(Map M, DungeonBlueprint D, Actor Hero)
		{
			if (string.IsNullOrEmpty(D.PlayerPart))
			{
				return;
			}
			Hero.AddPart(D.PlayerPart);
			IPart Part = Hero.GetPart(D.PlayerPart);
			for (int Row = 0; Row < D.Layout.Count; Row++)
			{
				for (int x = 0; x < M.Width; x++)
				{
					char Code = D.Layout[Row][x];
					if (D.Fields.ContainsKey(Code))
					{
						Actor A = M.Cells[x, M.Height - 1 - Row].GetActorWithBlueprint(D.Legend[Code]);
						Part.GetType().GetField(D.Fields[Code]).SetValue(Part, A);
					}
				}
			}
		}

		static bool Overlaps(List<MapRoom> Rooms, MapRoom Room)
		{
			foreach (MapRoom R in Rooms)
			{
				// One cell of wall is kept between rooms.
				if (Room.LowerLeft.x <= R.UpperRight.x + 1 && Room.UpperRight.x >= R.LowerLeft.x - 1 && Room.LowerLeft.y <= R.UpperRight.y + 1 && Room.UpperRight.y >= R.LowerLeft.y - 1)
				{
					return true;
				}
			}
			return false;
		}

		static void Carve(Map M, int x1, int y1, int x2, int y2)
		{
			for (int x = x1; x <= x2; x++)
			{
				for (int y = y1; y <= y2; y++)
				{
					M.Cells[x, y].Wall = 0;
				}
			}
		}

		static Vector2i Center(MapRoom Room)
		{
			return new Vector2i((Room.LowerLeft.x + Room.UpperRight.x) / 2, (Room.LowerLeft.y + Room.UpperRight.y) / 2);
		}

		/// <summary>
		/// Puts each blueprint on a free cell of the room (the first on its centre if free); what
		/// does not fit is left out.
		/// </summary>
		static void Fill(Map M, MapRoom Room, List<string> Blueprints, Cell Start)
		{
			List<Cell> Free = new List<Cell>();
			Vector2i Middle = Center(Room);
			Free.Add(M.Cells[Middle.x, Middle.y]);
			List<Cell> Others = new List<Cell>();
			for (int x = Room.LowerLeft.x; x <= Room.UpperRight.x; x++)
			{
				for (int y = Room.LowerLeft.y; y <= Room.UpperRight.y; y++)
				{
					if (x != Middle.x || y != Middle.y)
					{
						Others.Add(M.Cells[x, y]);
					}
				}
			}
			Free.AddRange(Wintellect.PowerCollections.Algorithms.RandomShuffle(Others));
			foreach (string Blueprint in Blueprints)
			{
				Cell C = Free.Find(F => F != Start && string.IsNullOrEmpty(F.StartupObject));
				if (C == null)
				{
					return;
				}
				C.StartupObject = Blueprint;
			}
		}
	}
}
