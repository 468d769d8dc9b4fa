using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The town: a square of diamond cells with a ground tile each (one mesh, "tileiso", a quad per cell), and
	/// the things placed on it by ID. The ground and the placed things are kept in the prefs "TownGround" (a tile
	/// character per cell, row by row) and "TownBuildings" ("ID,Blueprint,x,y" entries split by ';').
	/// </summary>
	public class TownMap
	{
		public const int TileWidth = 64;
		public const int TileHeight = 32;
		/// <summary>
		/// The town lies behind every view (views stand at a depth of 1000 per view), so a tap on a button is
		/// never taken by a building behind it.
		/// </summary>
		public const float BaseZ = 50000f;

		/// <summary>The ground tile characters, in the order of the Floor numbers.</summary>
		public const string GroundTiles = "123456W";

		public int Width = 16;
		public int Height = 16;
		public TownCell[,] Cells;
		public Dictionary<string, Actor> BuildingsByID = new Dictionary<string, Actor>();
		/// <summary>Every actor standing in the town, placed things and villagers.</summary>
		public List<Actor> Actors = new List<Actor>();
		/// <summary>The ground mesh.</summary>
		public GameObject Iso;
		/// <summary>While set, the saved town is not written (it is being read).</summary>
		public bool bLoading;
		/// <summary>While set, actors destroyed stay in the saved town (the scene is going).</summary>
		public bool bUnloading;

		char[,] Ground;

		/// <summary>
		/// The middle of a cell in the world: x+y goes up the screen, x-y to the right, and nearer cells stand
		/// in front.
		/// </summary>
		public Vector3 CellCenter(int x, int y)
		{
			return new Vector3((x - y) * TileWidth / 2f, ((x + y) - (Width - 1)) * TileHeight / 2f, BaseZ + x + y);
		}

		/// <summary>
		/// The cell whose diamond holds the world point (it may lie off the map).
		/// </summary>
		public Vector2i CellAt(Vector3 World)
		{
			float Across = World.x / (TileWidth / 2f);
			float Up = World.y / (TileHeight / 2f) + (Width - 1);
			return new Vector2i(Mathf.RoundToInt((Up + Across) / 2f), Mathf.RoundToInt((Up - Across) / 2f));
		}

		public TownCell GetCell(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
			{
				return null;
			}
			return Cells[x, y];
		}

		public static string CharToSpriteID(char c)
		{
			switch (c)
			{
				case '2': return "TownTileAtlas1,grass_b";
				case '3': return "TownTileAtlas1,grass_c";
				case '4': return "TownTileAtlas1,grass_d";
				case '5': return "TownTileAtlas1,clay_path";
				case '6': return "TownTileAtlas1,stone_path";
				case 'W': return "TownTileAtlas1,puddle";
				default: return "TownTileAtlas1,grass_a";
			}
		}

		/// <summary>
		/// Makes the cells and the ground from the prefs (grass where nothing is saved).
		/// </summary>
		public void Load()
		{
			Cells = new TownCell[Width, Height];
			Ground = new char[Width, Height];
			string Saved = Rules.GetPrefString("TownGround", string.Empty);
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					int n = y * Width + x;
					Ground[x, y] = n < Saved.Length ? Saved[n] : '1';
					Cells[x, y] = new TownCell(this, x, y);
					Cells[x, y].Floor = GroundTiles.IndexOf(Ground[x, y]);
				}
			}
			Iso = CreateIso();
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					string Sprite = CharToSpriteID(Ground[x, y]);
					Geometry.SetIsoMeshQuadTexture(Iso, Width, Height, x, y, Sprite.Split(',')[0], Sprite.Split(',')[1]);
				}
			}
		}

		/// <summary>
		/// The ground mesh: quad (x, y) is vertices (y * Width + x) * 4 to +3 (bottom, left, top and right corner of
		/// its diamond), with a collider over the whole ground.
		/// </summary>
		GameObject CreateIso()
		{
			GameObject Ground = new GameObject("tileiso");
			// Behind every cell's contents.
			Ground.transform.position = new Vector3(0f, 0f, BaseZ + Width + Height);
			Mesh Mesh = new Mesh();
			Vector3[] Vertices = new Vector3[Width * Height * 4];
			int[] Triangles = new int[Width * Height * 6];
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					int q = y * Width + x;
					Vector3 C = CellCenter(x, y);
					C.z = 0f;
					Vertices[q * 4] = C + new Vector3(0f, -TileHeight / 2f, 0f);
					Vertices[q * 4 + 1] = C + new Vector3(-TileWidth / 2f, 0f, 0f);
					Vertices[q * 4 + 2] = C + new Vector3(0f, TileHeight / 2f, 0f);
					Vertices[q * 4 + 3] = C + new Vector3(TileWidth / 2f, 0f, 0f);
					int[] Quad = { q * 4, q * 4 + 1, q * 4 + 2, q * 4, q * 4 + 2, q * 4 + 3 };
					Quad.CopyTo(Triangles, q * 6);
				}
			}
			Mesh.vertices = Vertices;
			Mesh.uv = new Vector2[Vertices.Length];
			Mesh.triangles = Triangles;
			Ground.AddComponent<MeshFilter>().mesh = Mesh;
			Ground.AddComponent<MeshRenderer>();
			Ground.AddComponent<MeshCollider>().sharedMesh = Mesh;
			return Ground;
		}

		public void SetGroundTileAt(int x, int y, char c)
		{
			Ground[x, y] = c;
			StringBuilder Saved = new StringBuilder();
			for (int Y = 0; Y < Height; Y++)
			{
				for (int X = 0; X < Width; X++)
				{
					Saved.Append(Ground[X, Y]);
				}
			}
			Rules.SetPrefString("TownGround", Saved.ToString());
			Rules.FlushPrefs();
		}

		/// <summary>
		/// The saved placed things: ID, blueprint, x and y each.
		/// </summary>
		public List<string[]> SavedBuildings()
		{
			List<string[]> Ret = new List<string[]>();
			foreach (string Entry in Rules.GetPrefString("TownBuildings", string.Empty).Split(';'))
			{
				if (!String.IsNullOrEmpty(Entry))
				{
					Ret.Add(Entry.Split(','));
				}
			}
			return Ret;
		}

		public void Save()
		{
			if (bLoading)
			{
				return;
			}
			List<string> Entries = new List<string>();
			foreach (Actor A in BuildingsByID.Values)
			{
				if (A.CurrentCell != null)
				{
					Entries.Add(A.ID + "," + A.Blueprint + "," + A.CurrentCell.x + "," + A.CurrentCell.y);
				}
			}
			Rules.SetPrefString("TownBuildings", String.Join(";", Entries.ToArray()));
			Rules.FlushPrefs();
		}

		/// <summary>
		/// A cell free to build on, picked at random, or null when there is none.
		/// </summary>
		public TownCell GetRandomKosherCell()
		{
			List<TownCell> Free = new List<TownCell>();
			foreach (TownCell C in Cells)
			{
				if (C.Kosher())
				{
					Free.Add(C);
				}
			}
			return Free.Count == 0 ? null : Free[Rules.Random(0, Free.Count - 1)];
		}

		/// <summary>
		/// Destroys every actor in the town without touching what is saved.
		/// </summary>
		public void Unload()
		{
			bUnloading = true;
			foreach (Actor A in Actors.ToArray())
			{
				A.Destroy();
			}
			Actors.Clear();
			BuildingsByID.Clear();
		}
	}
}
