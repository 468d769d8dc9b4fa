/*
 * Holds a rectangular grid of Cell objects and everything built on it. Init allocates the cells
 * and navigation weights. Simplify marks walls with no open neighbour as 255 so that Create skips
 * them. Create then walks the grid, gives each cell a world centre and stacks sprite bones into
 * its WallSkeleton according to the cell's Wall and Floor codes and the Builders tags. At runtime
 * the lookup methods scan the grid for actors, CalculateNavigationMap fills per-cell weights for
 * one actor, and CalculateVisibility reveals cells in a square whose line of sight, traced by
 * CalculateLOS, is not blocked. Init must run before the other members, since they index Cells or
 * NavigationMap without allocating them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wintellect.PowerCollections;

namespace QualeVel
{
	/// <summary>
	/// Cells is indexed [x, y] with x in 0..Width-1 and y in 0..Height-1. In world space y grows
	/// upward, because Create and PrepFloor add y * CellTileHeight to the vertical coordinate.
	/// </summary>
	public class Map
	{
		
		/// <summary>
		/// World units per grid step. Create and PrepFloor multiply cell coordinates by these, so a
		/// cell at x = 2 sits 126 units to the right of x = 0.
		/// </summary>
		public const float CellTileWidth = 63;
		public const float CellTileHeight = 63;
		/// <summary>
		/// Default atlas for wood walls, forest trees, shadows and plain floors, and the atlas used
		/// when FloorImage has no comma.
		/// </summary>
		public const string ForestAtlasName = "DungeonAtlas1";

		/// <summary>
		/// Allocated and filled by Init; Simplify, Create, CalculateLOS and Destroy index it
		/// without null checks.
		/// </summary>
		public Cell[,] Cells;
		public List<MapRoom> Rooms = new List<MapRoom>();
		public int Width;
		public int Height;
		public int Depth;
		/// <summary>
		/// Tag string searched with Contains in Create. Each matching tag picks an atlas or a
		/// colour variant, and a tag that is a substring of a longer one also matches. It must be
		/// non-null before Create reaches a branch that reads it.
		/// </summary>
		public string Builders;
		/// <summary>
		/// Same shape as Cells. One weight per cell, rewritten for one actor at a time by
		/// CalculateNavigationMap.
		/// </summary>
		public NavigationWeight[,] NavigationMap;
		/// <summary>
		/// Either a tile name inside ForestAtlasName or an "Atlas,Tile" pair. Create splits on the
		/// comma, so "DungeonAtlas3,ground_1" means atlas DungeonAtlas3, tile ground_1.
		/// </summary>
		public string FloorImage = "tile_ground_grass";

		// Temporary stuff
		private static GameObject _Tiles;

		/// <summary>
		/// Returns the first match in AllCells order (x outer, y inner), so the cell with the
		/// smallest x, then the smallest y, wins. Returns null when no cell holds the blueprint.
		/// </summary>
		public Actor FindObject(string Blueprint)
		{
			foreach (Cell C in AllCells)
			{
				if (C.HasActor(Blueprint))
				{
					return C.GetActorWithBlueprint(Blueprint);
				}
			}
			return null;
		}
		/// <summary>
		/// When several cells hold the blueprint, successive calls can return different actors,
		/// because the scan runs over a shuffled copy of the cell list. Returns null when no cell
		/// holds the blueprint.
		/// </summary>
		public Actor FindRandomObject(string Blueprint)
		{

			// This local array hides the Cells field for the rest of the method. RandomShuffle
			// returns a new shuffled array, and the grid itself is untouched.
			Cell[] Cells = Algorithms.RandomShuffle(AllCells);

			foreach (Cell C in Cells)
			{
				if (C.HasActor(Blueprint))
				{
					return C.GetActorWithBlueprint(Blueprint);
				}
			}
			return null;
		}
		/// <summary>
		/// Same scan as FindObject, but it matches by part. Of the actors that the first matching
		/// cell returns, element 0 is taken.
		/// </summary>
		public Actor FindObjectWithPart(string Blueprint)
		{
			foreach (Cell C in AllCells)
			{
				if (C.HasActorWithPart(Blueprint))
				{
					return C.GetActorWithPart(Blueprint)[0];
				}
			}
			return null;
		}


        /// <summary>
        /// Builds a new list on every read and skips null slots. Each read costs Width * Height
        /// checks, so callers inside loops pay that cost every time.
        /// </summary>
        public List<Cell> AllCells
        {
            get
            {
                List<Cell> cells = new List<Cell>();
                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        if (Cells[x, y] != null)
                        {
                            cells.Add(Cells[x, y]);
                        }
                    }
                }
                return cells;
            }
        }

		// Returns all actors owning an instance of a particular blueprint on this map (ie: killing all actors on a map)
		public List<Actor> GetActors(string Blueprint)
		{
			// GetActorWithBlueprint yields a single actor, so at most one actor per cell is
			// collected, and cells without a match add nothing. An empty map gives an empty list,
			// never null.
			List<Actor> LiveActors = new List<Actor>();
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					if (Cells[x, y] != null)
					{
						// First, check if it's target cell is there.
						Actor LiveActor = Cells[x, y].GetActorWithBlueprint(Blueprint);
						if (LiveActor != null)
						{
							LiveActors.Add(LiveActor);
						}
					}
				}
			}
			return LiveActors;
		}

		/// <summary>
		/// Looks at the 3x3 block around each cell, including the cell itself; any Wall == 0 in it
		/// keeps the cell. Example: a wall at (5,5) whose eight neighbours are all non-zero becomes
		/// 255. An open cell always keeps its value because it sees itself. Must run before Create
		/// for the skip to take effect.
		/// </summary>
		public void Simplify()
		{
			// Marks all walls not near any open cell as solid, so they are skipped when drawing
			int RemovedCells = 0;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					bool bKeepWall = false;
					for (int tx = x - 1; tx <= x + 1; tx++)
					{
						for (int ty = y - 1; ty <= y + 1; ty++)
						{
							// Clips the block at the grid edge, so a corner cell examines four
							// cells and an edge cell six.
							if (tx >= 0 && tx <= Width - 1 && ty >= 0 && ty <= Height - 1)
							{
								if (Cells[tx, ty].Wall == 0)
								{
									bKeepWall = true;
									// The break leaves the inner loop at the first open cell; the
									// check below leaves the outer one.
									break;
								}
							}
						}
						if (bKeepWall)
						{
							break;
						}
					}
					if (!bKeepWall)
					{
						// 255 is the code Create skips when building sprites and
						// GetVisibilityFromDirection treats as blocking.
						Cells[x, y].Wall = 255;
						RemovedCells++;
					}
				}
			}
		}

		/// <summary>
		/// Overwrites the Weight of every cell for the given actor. An actor whose Blueprint is
		/// exactly "Frog" passes 99 as the second argument to CalculateNavigationWeight, and every
		/// other actor passes 100. Needs the NavigationWeight objects created by Init.
		/// </summary>
		public void CalculateNavigationMap(Actor Looker, bool AddNoise)
		{

			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					if (Looker.Blueprint == "Frog")
					{
						NavigationMap[x, y].Weight = Cells[x, y].CalculateNavigationWeight(Looker, 99);
					}
					else
					{
						NavigationMap[x, y].Weight = Cells[x, y].CalculateNavigationWeight(Looker, 100);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when the neighbour in direction D does not exist or was marked 255 by
		/// Simplify. Otherwise it returns that neighbour's Visible flag, which CalculateVisibility
		/// sets.
		/// </summary>
		public bool GetVisibilityFromDirection(int x, int y, string D)
		{
			Cell C = GetCell(x, y);
			Cell PointCell = C.GetCellFromDirection(D);
			if (PointCell == null)
			{
				return false;
			}
			else
			{
				if (PointCell.Wall == 255)
				{
					return false;
				}
				else
				{
					return PointCell.Visible;
				}
			}
		}



		/// <summary>
		/// Bounds-checked access. For example, GetCell(-1, 0) and GetCell(Width, 0) both return
		/// null, while any in-range pair returns the stored cell.
		/// </summary>
		public Cell GetCell(int x, int y)
		{
			if (x < 0)
			{
				return null;
			}
			if (y < 0)
			{
				return null;
			}
			if (x >= this.Width)
			{
				return null;
			}
			if (y >= this.Height)
			{
				return null;
			}
			return this.Cells[x, y];
		}

		/// <summary>
		/// Sets the size and allocates fresh Cells and NavigationMap arrays, dropping any earlier
		/// grid. Every cell starts open (Wall 0, Floor 0), knows its own coordinates and points
		/// back to this map.
		/// </summary>
		public void Init(int _Width, int _Height)
		{
			this.Width = _Width;
			this.Height = _Height;

			this.Cells = new Cell[this.Width, this.Height];
			this.NavigationMap = new NavigationWeight[this.Width, this.Height];
			for (int x = 0; x < this.Width; x++)
			{

				for (int y = 0; y < this.Height; y++)
				{
					// Every slot gets a new object, so no entry in Cells or NavigationMap is null
					// after Init. Simplify, Destroy and CalculateNavigationMap rely on this.
					NavigationMap[x, y] = new NavigationWeight();

					this.Cells[x, y] = new Cell();
					this.Cells[x, y].x = x;
					this.Cells[x, y].y = y;
					this.Cells[x, y].Wall = 0x0;
					this.Cells[x, y].Floor = 0x0;
					this.Cells[x, y].ParentMap = this;


				}

			}
		}

		/// <summary>
		/// Builds the visible map as an iterator that yields regularly, so the caller has to step
		/// it to completion, for example as a Unity coroutine. Wall &gt; 0 cells get a wall or
		/// terrain stack chosen by their Wall code. Open cells get a floor chosen by their Floor
		/// code. Cells marked 255 get only a Center.
		/// </summary>
		public System.Collections.IEnumerator Create()
		{
			int cellcount = 0;

			// Setup swap palettes
			List<int> SwampTreeColors = new List<int>();
			while (SwampTreeColors.Count < 3)
			{
				int n = Rules.Random(1, 5);
				if (!SwampTreeColors.Contains(n))
				{
					SwampTreeColors.Add(n);
				}
			}


			for (int x = 0; x < this.Width; x++)
			{
				for (int y = 0; y < this.Height; y++)
				{
					// Updates the loading text once per 100 cells. On a 50 x 40 map, cellcount 500
					// shows 500 * 100 / 2000 = 25%, using integer division.
					if (cellcount % 100 == 0)
					{
						AdventureController.Controller.LoadingStatus = "Populating map " + (cellcount * 100 / (Width * Height)) + "%";

						// Hands control back until the end of the frame, which lets the loading
						// text render during long builds.
						yield return new WaitForEndOfFrame();


					}
					cellcount++;

					// Depth grows with both y and x. For example, x = 3, y = 2 gives 223. Each
					// bone below adds its own offset to this base to layer floors, walls and
					// shadows.
					float zPos = 200 + (y * 10) + x;

					// Centres the grid on the origin. With Width 10, x = 0 gives -(5 * 63) + 0 =
					// -315 on the horizontal axis, and x = 9 gives 252.
					this.Cells[x, y].Center = new Vector3(-((this.Width / 2f) * CellTileWidth) + (x * CellTileWidth), -((this.Height / 2f) * CellTileHeight) + (y * CellTileHeight), zPos);
					// Center it on the camera
					this.Cells[x, y].Center += new Vector3(0, 24f, -9f);


					// Cells marked 255 by Simplify get no WallSkeleton, no startup actor and no
					// visibility reset. Their Center is already set above.
					if (this.Cells[x, y].Wall == 255)
						continue;


					// Each non-skipped cell gets its own skeleton. The bones added below keep
					// their insertion order, which the colour and naming code later indexes by
					// position.
					this.Cells[x, y].WallSkeleton = new Skeleton();
					this.Cells[x, y].WallSkeleton.bReparent = false;

					// Just a test
					string BonusName = string.Empty;

					// Any positive Wall code takes the terrain branch below, and a code with no
					// matching branch adds no bones. Wall 0 takes the floor branch.
					if (this.Cells[x, y].Wall > 0)
					{

						// Determine which terrain type to draw, then take any remaining variations and randomly pick one

						// Swamp Tree
						if (this.Cells[x,y].Wall == 13)
						{
							// Grass
							int GroundColor = 1;
							// Checked in order, so when several BogMap tags match, the last one
							// wins. With no tag, colour 1 stays.
							if (Builders.Contains("BogMap1"))
								GroundColor = 1;
							if (Builders.Contains("BogMap2"))
								GroundColor = 2;
							if (Builders.Contains("BogMap3"))
								GroundColor = 3;

							// Ground bone first at zPos + 499.9, then the tree bone at zPos - 0.5.
							// Bone 0 therefore stays the ground.
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "ground" + GroundColor + "_tree", x, y, zPos - .1f + 500, 0, 0, 0));
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "tree" + Rules.Random(1,3) + "_" + Rules.Random(1,3), x, y, zPos - .5f, 0, 0, 0));
						}
						// Swamp Tree
						else if (this.Cells[x, y].Wall == 7)
						{

							// Grass
							int GroundColor = 1;
							if (Builders.Contains("BogMap1"))
								GroundColor = 1;
							if (Builders.Contains("BogMap2"))
								GroundColor = 2;
							if (Builders.Contains("BogMap3"))
								GroundColor = 3;

							// Here the random number picks the ground variant and GroundColor
							// picks the tree variant, the reverse of the Wall 13 branch.
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("SwampTreeAtlas", "ground_" + Rules.Random(1,3) + "_tree", x, y, zPos - .5f + 500, 0, 0, 0));
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("SwampTreeAtlas", "tree" + Rules.Random(1,3) + "_" + GroundColor, x, y, zPos - .5f, 0, 0, 0));
						}
						// Wood
						else if (this.Cells[x, y].Wall == 1)
						{
							// Wood floor plus a raised side piece half a tile up. The four checks
							// that follow add one more side piece for each orthogonal neighbour
							// that is also a wall, at slightly different depths (-0.4 to -0.7) so
							// that overlapping pieces layer consistently.
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_ground_wood", x, y, zPos - .1f + 500, 0, 0, 0));
                            this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_wall_side", x, y + .5f, zPos - .5f + 500, 0, 0, 0));
							// North
							if (y > 0 && this.Cells[x, y - 1].Wall > 0)
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_wall_side", x, y, zPos - .6f, 0, 0, 0));
							// West
							if (x > 0 && this.Cells[x - 1, y].Wall > 0)
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_wall_side", x - .5f, y + .5f, zPos - .7f, 0, 0, 0));
							// East
							if (x < this.Width - 1 && this.Cells[x + 1, y].Wall > 0)
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_wall_side", x + .5f, y + .5f, zPos - .7f, 0, 0, 0));
							// South
							if (y < this.Height - 1 && this.Cells[x, y + 1].Wall > 0)
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_wall_side", x, y + 1, zPos - .4f, 0, 0, 0));

						}
						// Forrest
						else if (this.Cells[x, y].Wall == 2)
						{
							// Grass
							if (FloorImage.Contains(","))
							{
								// Comma form: the part before the comma is the atlas and the part
								// after is the tile.
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(FloorImage.Split(',')[0], FloorImage.Split(',')[1], x, y, zPos - .1f + 500, 0, 0, 0));
							}
							else
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, FloorImage, x, y, zPos - .1f + 500, 0, 0, 0));
							}
							// Tree
							int TreeType = Rules.Random(1, 3);
							// Tags are tested in priority order below: ClogTrees beats FallTrees,
							// which beats AutumnTrees.
							bool bAutumn = Builders.Contains("AutumnTrees");
                            bool bFall = Builders.Contains("FallTrees");
							bool bClog = Builders.Contains("ClogTrees");

							if (bClog)
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("TutorialAtlas1", "tile_forest_tree" + TreeType + "_blue", x, y, zPos - 0.5f, 0, 0, 0));
							}
							else if (bFall)
							{
                                // An even split between red and yellow variants, assuming
                                // Rules.Random spans 1 to 100.
                                if (Rules.Random(1, 100) <= 50)
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_forest_tree" + TreeType + "_red", x, y, zPos - .5f, 0, 0, 0));
								else
                                    this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_forest_tree" + TreeType + "_yellow", x, y, zPos - .5f, 0, 0, 0));
							}
							else if (bAutumn)
							{
								if (Rules.Random(1, 100) <= 50)
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_forest_tree" + TreeType + "_yellow", x, y, zPos - .5f, 0, 0, 0));
								else
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_forest_tree" + TreeType, x, y, zPos - .5f, 0, 0, 0));
							}
							else
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_forest_tree" + TreeType, x, y, zPos - .5f, 0, 0, 0));
							}

							// Tree shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tree_shadow", x, y - .75f, zPos - .45f, 0, 0, 0));

							// Randomize grass and tree shade
							this.Cells[x, y].WallSkeleton.Bones[0].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(70, 100) / 100f, Rules.Random(70, 100) / 100f, Rules.Random(70, 100) / 100f, 1f);
							// Tints bone 0 (grass) and bone 1 (tree) independently. Each channel
							// is Rules.Random(70, 100) / 100, roughly 0.7 to 1.0, so neighbouring
							// tiles vary in shade.
							this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(70, 100) / 100f, Rules.Random(70, 100) / 100f, Rules.Random(70, 100) / 100f, 1f);

						}
						// Cave
						else if (this.Cells[x, y].Wall == 3)
						{
							// Add red wall functionality for Ol Leering Red Brutes
							string CaveAtlas = ForestAtlasName;
							string CavePostfix = "";

							if (Builders.Contains("RedCave"))
							{
								CaveAtlas = "RedCaveAtlas";
								CavePostfix = "_red";
							}
							// Tested after RedCave, so a Builders string carrying both tags ends
							// up with the blue atlas.
							if (Builders.Contains("BlueCave"))
							{
								CaveAtlas = "BlueCaveAtlas";
								CavePostfix = "_blue";
							}

							int TreeType = Rules.Random(1, 4);

							// Floor
							if (FloorImage.Contains(","))
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(FloorImage.Split(',')[0], FloorImage.Split(',')[1], x, y, zPos - .1f + 500, 0, 0, 0));
							}
							else
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, FloorImage, x, y, zPos - .1f + 500, 0, 0, 0));
							}

							// The returned index is not read afterwards; bones are reached through
							// the Bones list instead.
							int BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(CaveAtlas, "cave_wall" + TreeType + CavePostfix, x, y, zPos - .5f, 0, 0, 0));

							// When the cell at y + 1 is also cave, a second copy is drawn 0.45 of
							// a tile higher to bridge the two walls visually.
							if (y < this.Height - 1 && this.Cells[x, y + 1].Wall == 3)
							{
								// Redraw top of wall up slightly.
								BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(CaveAtlas, "cave_wall" + TreeType + CavePostfix, x, y + .45f, zPos - .4f, 0, 0, 0));
							}

							// Tree shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "cave_shadow", x, y - .5f, zPos - .45f, 0, 0, 0));

						}
						// Ice Cave
						else if (this.Cells[x, y].Wall == 4)
						{
                            // The wall variant is picked once, so both the main wall and its
                            // raised copy use the same sprite.
                            int CaveType = Rules.Random(1, 4);

							// Floor
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_floor", x, y, zPos - .1f + 500, 0, 0, 0));
                            
							// Wall North
							int BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_wall" + CaveType, x, y, zPos - .5f, 0, 0, 0));

							// The raised copy joins this wall to an ice wall above it.
							if (y < this.Height - 1 && this.Cells[x, y + 1].Wall == 4)
							{
								// Redraw top of wall up slightly.
                                BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_wall" + CaveType, x, y + .45f, zPos - .4f, 0, 0, 0));
							}

							// Roof shadow
                            this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_shadow", x, y - .5f, zPos - .45f, 0, 0, 0));


                            // Randomize shading
							this.Cells[x, y].WallSkeleton.Bones[0].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
							// Both bounds for red are 100, pinning that channel at its top. Green
							// and blue vary slightly, giving bone 0 (floor) and bone 1 (wall)
							// faint tint differences.
							this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
						}

						// Swamp Cave
						else if (this.Cells[x, y].Wall == 6)
						{
							// Unlike the ice and cave branches, swamp cave walls never get a
							// raised copy, whatever lies at y + 1.
							int CaveType = Rules.Random(1, 4);

							// Floor
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlas3", "swamp_cave_floor", x, y, zPos - .1f + 500, 0, 0, 0));

							// Wall North
							int BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlas3", "swamp_cave_wall_" + CaveType, x, y, zPos - .5f, 0, 0, 0));


							// Roof shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlas3", "swamp_cave_shadow", x, y - .5f, zPos - .45f, 0, 0, 0));
						}

						// Blue Ice Cave (Needs floor work)
						else if (this.Cells[x, y].Wall == 8)
						{
							int CaveType = Rules.Random(1, 4);

							// Floor
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "blue_ice_floor", x, y, zPos - .1f + 500, 0, 0, 0));

							// Wall North
							int BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "blue_ice_wall" + CaveType, x, y, zPos - .5f, 0, 0, 0));

							// The bridge is only drawn between two blue-ice cells (code 8); a
							// different wall code above leaves the gap.
							if (y < this.Height - 1 && this.Cells[x, y + 1].Wall == 8)
							{
								// Redraw top of wall up slightly.
								BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "blue_ice_wall" + CaveType, x, y + .45f, zPos - .4f, 0, 0, 0));
							}

							// Roof shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_shadow", x, y - .5f, zPos - .45f, 0, 0, 0));


							// Randomize shading
							this.Cells[x, y].WallSkeleton.Bones[0].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
							this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
						}

						// Ice Cavern
						else if (this.Cells[x, y].Wall == 11)
						{
							int CaveType = Rules.Random(1, 4);

							// Floor
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_cave_floor", x, y, zPos - .1f + 500, 0, 0, 0));

							// Wall North
							int BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_cave_wall_" + CaveType, x, y, zPos - .5f, 0, 0, 0));

							// Same bridging rule as the other ice branches, keyed on code 11.
							if (y < this.Height - 1 && this.Cells[x, y + 1].Wall == 11)
							{
								// Redraw top of wall up slightly.
								BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_cave_wall_" + CaveType, x, y + .45f, zPos - .4f, 0, 0, 0));
							}

							// Roof shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_cave_shadow", x, y - .5f, zPos - .45f, 0, 0, 0));

							// Randomize shading
							this.Cells[x, y].WallSkeleton.Bones[0].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
							this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
						}

						// Purple Ice Cavern
						else if (this.Cells[x, y].Wall == 10)
						{
							int CaveType = Rules.Random(1, 4);

							// Floor
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "purple_ice_cave_floor", x, y, zPos - .1f + 500, 0, 0, 0));

							// Wall North
							int BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "purple_ice_cave_wall_" + CaveType, x, y, zPos - .5f, 0, 0, 0));

							// Same bridging rule, keyed on code 10.
							if (y < this.Height - 1 && this.Cells[x, y + 1].Wall == 10)
							{
								// Redraw top of wall up slightly.
								BoneIndex = this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "purple_ice_cave_wall_" + CaveType, x, y + .45f, zPos - .4f, 0, 0, 0));
							}

							// Roof shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("DungeonAtlasIce", "ice_cave_shadow", x, y - .5f, zPos - .45f, 0, 0, 0));

							// Randomize shading
							this.Cells[x, y].WallSkeleton.Bones[0].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
							this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(100, 100) / 100f, Rules.Random(95, 100) / 100f, Rules.Random(95, 100) / 100f, 1f);
						}
						// Chromatic Fear Forrest
						else if (this.Cells[x, y].Wall == 40)
						{
							// Grass
                            if (FloorImage.Contains(","))
                            {
                                // Floor handling matches the plain forest branch; only the tree
                                // tint differs.
                                this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(FloorImage.Split(',')[0], FloorImage.Split(',')[1], x, y, zPos - .1f + 500, 0, 0, 0));
                            }
                            else
                            {
                                this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, FloorImage, x, y, zPos - .1f + 500, 0, 0, 0));
                            }
				

							// Forest
							int TreeType = Rules.Random(1, 3);
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tile_forest_tree" + TreeType, x, y, zPos - .5f, 0, 0, 0));

							// Tree shadow
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, "tree_shadow", x, y - .75f, zPos - .45f, 0, 0, 0));

							// Only bone 1, the tree, gets this fixed tint; the ground keeps its
							// default colour.
							this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.GetComponent<exSprite>().color = new Color(.6f, .5f, .7f, 1f);
						}
						// Hills
						else if (this.Cells[x, y].Wall == 5)
						{
							// The Toiseksi tag switches to a second atlas and prefixes every hills
							// tile name with "red_".
							string HillsAtlas = "DungeonAtlas2";
							string AtlasPrefix = string.Empty;

							if (Builders.Contains("Toiseksi"))
							{
								HillsAtlas = "RedHillsAtlas";
								AtlasPrefix = "red_";
							}

							// Floor (sky tile)
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "sky_tile", x, y, zPos + 5000, 0, 0, 0));


							if (x >= 0 && x <= this.Width - 1 && y >= 0 && y <= this.Height - 1)
							{


								// Everything is off by one (named for this map, but actual array indexing of the cell next door)
								// Center = x, y
								// Is there a wall above this tile?
								bool bWallNorth = true;
								// Each flag starts true, and only an in-range neighbour with Wall
								// == 0 clears it, so cells beyond the map edge count as walls.
								// Here North means y + 1 and South means y - 1.
								bool bWallSouth = true;
								bool bWallEast = true;
								bool bWallWest = true;

								if (x > 0)
								{
									if (this.Cells[x - 1, y].Wall == 0)
										bWallWest = false;
								}
								if (x < Width - 1)
								{
									if (this.Cells[x + 1, y].Wall == 0)
										bWallEast = false;
								}

								if (y > 0)
								{
									if (this.Cells[x, y - 1].Wall == 0)
										bWallSouth = false;
								}
								if (y < Height - 1)
								{
									if (this.Cells[x, y + 1].Wall == 0)
										bWallNorth = false;
								}
								// Northwest, Etc
								bool bWallNorthWest = true;
								// The diagonal at (x-1, y+1). As with the flags above, it stays
								// true at the map edge.
								if (x > 0 && y < Height - 1)
								{
									bWallNorthWest = (this.Cells[x - 1, y + 1].Wall != 0);
								}
								bool bWallNorthEast = true;
								if (x < Width - 1 && y < Height - 1)
								{
									bWallNorthEast = (this.Cells[x + 1, y + 1].Wall != 0);
								}

								// For 5 drawing, I need to be able to determine if the tiles 
								// bNorthwest, bNorth, bNorthEast, 
								// bWest,  BOB,      BEast,

								// bWestSouth 
								bool b5NorthWest = true;
								// These flags use Wall != 0, the same test as the ones above, and
								// feed the second drawing pass further down.
								if (x > 0 && y > 0)
								{
									b5NorthWest = (this.Cells[x - 1, y - 1].Wall != 0);
								}
								bool b5NorthEast = true;
								if (x < Width - 1 && y > 0)
								{
									b5NorthEast = (this.Cells[x + 1, y - 1].Wall != 0);
								}

								// Middle row
								bool b5West = true;
								if (x > 0)
								{
									b5West = this.Cells[x - 1, y].Wall != 0;
								}
								bool b5East = true;
								if (x < Width - 1)
								{
									b5East = this.Cells[x + 1, y].Wall != 0;
								}

								// Southwest, Etc
								bool b5South = true;
								if (y > 0)
								{
									b5South = (this.Cells[x, y - 1].Wall != 0);
								}
								bool b5SouthWest = true;
								if (y > 0 && x > 0)
								{
									b5SouthWest = (this.Cells[x - 1, y - 1].Wall != 0);
								}
								bool b5SouthEast = true;
								if (y > 0 && x < Width - 1)
								{
									b5SouthEast = (this.Cells[x + 1, y - 1].Wall != 0);
								}


								// Walls facing up / "facing tile"
								if (bWallNorth && !bWallSouth && !bWallWest && !bWallEast)
								{
									// Handles the four cases where the cell at y+1 is the only
									// wall (ubent_up), no side is a wall (ubent_down, shifted down
									// 53 units), or only the west or only the east side is a wall.
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "ubent_up", x, y, zPos + 2500, 0, 0, 0));
								}
								else if (!bWallNorth && !bWallSouth && !bWallWest && !bWallEast)
								{
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "ubent_down", x, y, zPos + 2500, 0, -53, 0));
								}
								else if (!bWallNorth && !bWallSouth && bWallWest == true && !bWallEast)
								{
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "ubent_left", x, y, zPos + 2500, 0, 0, 0));
								}
								else if (!bWallNorth && !bWallSouth && !bWallWest && bWallEast == true)
								{
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "ubent_right", x, y, zPos + 2500, 0, 0, 0));
								}
								// Walls near tile
								else if (!bWallNorth)
								{

									// Reached when the cell at y+1 is open but at least one side
									// is walled. The east test comes first, so an open east side
									// picks indent_left_down even when west is also open.
									if (!bWallEast)
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "indent_left_down", x, y, zPos + 2500, 0, -53, 0));
									}
									else if (!bWallWest)
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "indent_right_down", x, y, zPos + 2500, 0, -53, 0));
									}
									else
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "side_down", x, y, zPos + 2500, 0, -53, 0));
									}
								}
								// Walls behind tile
								else
								{
									// Left, if I'm on the right
									if (!bWallNorthEast)
									{
										// Reached when y + 1 is walled. Each open upper diagonal
										// adds a corner if its side neighbour is walled, or a side
										// piece otherwise. Both diagonals can add a bone for the
										// same cell.
										if (bWallEast)
										{
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "corner_left_down", x, y, zPos + 2500, 0, -38f, 0));
										}
										else
										{
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "side_left", x, y, zPos + 2500, 0, 0, 0));
										}
									}
									if (!bWallNorthWest)
									{
										if (bWallWest)
										{
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "corner_right_down", x, y, zPos + 2500, 0, -38f, 0));
										}
										else
										{
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "side_right", x, y, zPos + 2500, 0, 0, 0));
										}
									}


									// Actually, side sprites seemed to override the corners.  I'll do another clause here.
									// Left, if I'm on the right
									if (bWallNorthWest && !bWallWest)
									{
										// Adds a side piece when the diagonal is walled but the
										// side is open, a case the two diagonal checks above leave
										// out.
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "side_right", x, y, zPos + 2500, 0, 0, 0));
									}

									if (bWallNorthEast && !bWallEast)
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "side_left", x, y, zPos + 2500, 0, 0, 0));
									}
								}




								// Ok.  Now check far bottom, far top
								// Placed after pos+500 tile
								if (b5West == true && b5East == true && b5South == false)
								{
									// The second pass sits at zPos + 2400, in front of the +2500
									// layer above. side_up is chosen when both sides are walled
									// and the cell at y-1 is open.
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "side_up", x, y, zPos + 2400, 0, 0, 0));
								}
								else if (bWallWest == true && !bWallEast && !bWallSouth && bWallNorth == true)
								{
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "indent_left_up", x, y, zPos + 2400, 0, 0, 0));
								}
								else if (!bWallWest)
								{
									if (bWallEast && !bWallSouth)
									{
										if (bWallNorth)
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "indent_right_up", x, y, zPos + 2400, 0, 0, 0));
									}
								}
								// Near side
								if (b5West)
								{
									// Inner corners at zPos + 2000 are drawn where a side and y-1
									// are walled but the diagonal between them is open.
									if (b5South && !b5SouthWest)
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "corner_right_up", x, y, zPos + 2000, 0, 0, 0));
									}
								}
								if (b5East)
								{
									if (b5South && !b5SouthEast)
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(HillsAtlas, AtlasPrefix + "corner_left_up", x, y, zPos + 2000, 0, 0, 0));
									}
								}






							}


						}
					}
					else
					{
						// Only an exact match on this FloorImage value sets the squish sound;
						// water cells set their own sound further down.
						if (FloorImage == "DungeonAtlas3,ground_1")
						{
							Cells[x, y].FootstepSound = "squish";
						}

						// Void tile
						if (Cells[x, y].Floor == 120)
						{
							// Floor code 120 gets the Blank sprite with an extra 500 depth on top
							// of the usual floor offset.
							this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BaseAtlas1", "Blank", x, y, zPos + 500, 0, 0, 500));
						}
						// MudPool 1
						else if (Cells[x,y].Floor == 1)
						{
							// Swamp - Brown
							if (Builders.Contains("BogMap1"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_1x1", x, y, zPos + 500, 0, 0, 500));
							// These checks are independent ifs, so a Builders string with several
							// BogMap tags stacks one pool bone per tag. With no tag, the cell gets
							// no bone at all.
							if (Builders.Contains("BogMap2"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_1x1.png_color2", x, y, zPos + 500, 0, 0, 500));
							if (Builders.Contains("BogMap3"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_1x1_color3", x, y, zPos + 500, 0, 0, 500));
							
						}
						// MudPool 2
						else if (Cells[x,y].Floor == 2)
						{
							// Swamp - Brown
							if (Builders.Contains("BogMap1"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_2x2", x, y, zPos + 500, 32, 0, 500));
							// The 2x2 pool is nudged 32 units right, about half of the 63-unit
							// tile.
							if (Builders.Contains("BogMap2"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_2x2_color2", x, y, zPos + 500, 32, 0, 500));
							if (Builders.Contains("BogMap3"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_2x2_color3", x, y, zPos + 500, 32, 0, 500));							

						}
						// MudPool 3
						else if (Cells[x,y].Floor == 3)
						{
							// Swamp - Brown
							if (Builders.Contains("BogMap1"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_3x3", x, y, zPos + 500, 0, 0, 500));
							if (Builders.Contains("BogMap2"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_3x3_color2", x, y, zPos + 500, 0, 0, 500));
							if (Builders.Contains("BogMap3"))
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor("BogAtlas1", "pool_3x3_color3", x, y, zPos + 500, 0, 0, 500));

						}
						// Water
						else if (Cells[x, y].Floor == -1)
						{




							// Every water cell gets the splash sound, whichever water tile is
							// drawn.
							this.Cells[x, y].FootstepSound = "splash";

							// Water
							string WaterAtlas = "DungeonAtlas3";
							string AtlasPrefix = string.Empty;

							if (Builders.Contains("Hakkipunki"))
							{
								WaterAtlas = "BlueSwampAtlas";
								AtlasPrefix = "blue_";
							}
							// Tested after Hakkipunki, so if both tags are present the yellow
							// atlas wins.
							if (Builders.Contains("Ignis"))
							{
								WaterAtlas = "YellowSwampAtlas";
								AtlasPrefix = "yellow_";
							}

							// A 1-based 3x3 neighbourhood of water flags. Out-of-map neighbours
							// count as dry. Index 2 is the cell at y-1, 8 at y+1, 4 at x-1 and 6
							// at x+1; 1, 3, 7 and 9 are the diagonals.
							List<bool> Water = new List<bool>();
							Water.Add(false);   // Offset for 1 based indexing.

							// Get 8 surrounding squares
							Water.Add((x > 0 && y > 0 && this.Cells[x - 1, y - 1].Floor == -1));                        // 1 - Northwest
							Water.Add((y > 0 && this.Cells[x, y - 1].Floor == -1));                                    // 2 - North
							Water.Add((x < this.Width - 1 && y > 0 && this.Cells[x + 1, y - 1].Floor == -1));    // 3 - Northeast
							Water.Add((x > 0 && this.Cells[x - 1, y].Floor == -1));                                    // 4 - West
							Water.Add(true);                                                                                // 5 - Center
							Water.Add((x < this.Width - 1 && this.Cells[x + 1, y].Floor == -1));                // 6 - East
							Water.Add((x > 0 && y < this.Height - 1 && this.Cells[x - 1, y + 1].Floor == -1)); // 7 - Southwest
							Water.Add((y < this.Height - 1 && this.Cells[x, y + 1].Floor == -1));             // 8 - South
							Water.Add((x < this.Width - 1 && y < this.Height - 1 && this.Cells[x + 1, y + 1].Floor == -1)); // 9 - Southeast

							// Example: water at 2, 4 and 6 but not 8, with 7 and 9 dry, fails the
							// first two tests and the branches below, and picks water_top. Water
							// on all four orthogonal sides picks water_middle here.
							if (Water[4] && Water[6] && Water[2] && Water[8])
							{
								// Center
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_middle", x, y, zPos + 500, 0, 0, 0));
							}
							else if (!Water[4] && !Water[6] && !Water[2] && !Water[8])
							{
								// Surrounded
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_surrounded", x, y, zPos + 500, 0, 0, 0));
							}
							else if (!Water[8])
							{
								if (Water[2])
								{
									if (Water[4] && Water[6])
									{
										// With both sides wet, the diagonals at y+1 decide between
										// the plain top and the variants that leave the corners
										// empty.
										if (!Water[7] && !Water[9])
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top", x, y, zPos + 500, 0, 0, 0));
										else if (!Water[7] && Water[9])
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptyright", x, y, zPos + 500, 0, 0, 0));
										else if (Water[7] && !Water[9])
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptyleft", x, y, zPos + 500, 0, 0, 0));
										else
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptysides", x, y, zPos + 500, 0, 0, 0));
									}
									else if (!Water[4] && Water[6])
									{
										if (!Water[9])
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_left", x, y, zPos + 500, 0, 0, 0));
										else
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptysides", x, y, zPos + 500, 0, 0, 0));
									}
									else if (Water[4] && !Water[6])
									{
										if (!Water[7])
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_right", x, y, zPos + 500, 0, 0, 0));
										else
											this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptysides", x, y, zPos + 500, 0, 0, 0));

									}
									else if (!Water[4] && !Water[6])
									{
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_surrounded", x, y, zPos + 500, 0, 0, 0));
									}
								}
								else if (Water[4] && Water[6])
								{
									if (!Water[7] && !Water[9])
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_bottom", x, y, zPos + 500, 0, 0, 0));
									else if (!Water[7] && Water[9])
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptyright", x, y, zPos + 500, 0, 0, 0));
									else if (Water[7] && !Water[9])
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptyleft", x, y, zPos + 500, 0, 0, 0));
									else
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptysides", x, y, zPos + 500, 0, 0, 0));

								}
								else if (!Water[4] && Water[6])
								{
									// Water to the east only, with no water at 2 or 8, gives the
									// left-bottom edge unless the diagonal 9 is wet.
									if (!Water[9])
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_left_bottom", x, y, zPos + 500, 0, 0, 0));
									else
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptysides", x, y, zPos + 500, 0, 0, 0));
								}
								else if (Water[4] && !Water[6])
								{
									if (!Water[7])
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_right_bottom", x, y, zPos + 500, 0, 0, 0));
									else
										this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_top_emptysides", x, y, zPos + 500, 0, 0, 0));

								}
								else if (!Water[4] && !Water[6])
								{
									this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_surrounded", x, y, zPos + 500, 0, 0, 0));
								}

							}
							else if (Water[4] && Water[2] && Water[6])
							{
								// From here on, 8 is wet, so the tile only depends on 2, 4 and 6.
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_middle", x, y, zPos + 500, 0, 0, 0));
							}
							else if (!Water[4] && Water[2] && Water[6])
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_left", x, y, zPos + 500, 0, 0, 0));
							}
							else if (Water[4] && Water[2] && !Water[6])
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_right", x, y, zPos + 500, 0, 0, 0));
							}
							else if (Water[4] && !Water[2] && Water[6])
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_bottom", x, y, zPos + 500, 0, 0, 0));
							}
							else if (!Water[4] && Water[2] && !Water[6])
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_left_right", x, y, zPos + 500, 0, 0, 0));
							}
							else if (!Water[4] && !Water[2] && Water[6])
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_left_bottom", x, y, zPos + 500, 0, 0, 0));
							}
							else if (Water[4] && !Water[2] && !Water[6])
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_right_bottom", x, y, zPos + 500, 0, 0, 0));
							}
							else
							{
								// The remaining case: 8 wet, and 2, 4 and 6 all dry.
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(WaterAtlas, AtlasPrefix + "water_left_right_bottom", x, y, zPos + 500, 0, 0, 0));
							}

						}
						else
						{
							// The default floor, tinted slightly per cell. Each channel is
							// Rules.Random(90, 100) / 100, roughly 0.9 to 1.0, applied to the bone
							// just added.
							if (FloorImage.Contains(","))
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(FloorImage.Split(',')[0], FloorImage.Split(',')[1], x, y, zPos + 500, 0, 0, 0));
								this.Cells[x, y].WallSkeleton.Bones[this.Cells[x, y].WallSkeleton.Bones.Count - 1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(90, 100) / 100f, Rules.Random(90, 100) / 100f, Rules.Random(90, 100) / 100f, 1f);
							}
							else
							{
								this.Cells[x, y].WallSkeleton.AddBone(PrepFloor(ForestAtlasName, FloorImage, x, y, zPos + 500, 0, 0, 0));														
								this.Cells[x, y].WallSkeleton.Bones[this.Cells[x, y].WallSkeleton.Bones.Count - 1].BoneObject.GetComponent<exSprite>().color = new Color(Rules.Random(90, 100) / 100f, Rules.Random(90, 100) / 100f, Rules.Random(90, 100) / 100f, 1f);
							}


						}
					}

					// Name it by tile (Used for identifying a tile later to go back to your map, if you left it
					this.Cells[x, y].WallSkeleton.Bones[0].BoneObject.name = "Tile_" + x + "," + y + BonusName;
					if (BonusName != string.Empty)
					{
						this.Cells[x, y].WallSkeleton.Bones[1].BoneObject.name = BonusName;
					}

					// The startup actor is spawned once here, after the cell's sprites exist.
					// Cells marked 255 never reach this step.
					if (!string.IsNullOrEmpty(this.Cells[x, y].StartupObject))
					{
						this.Cells[x, y].AddActor(this.Cells[x, y].StartupObject);
					}
					// Hides every built cell until CalculateVisibility reveals it, including cells
					// that were visible from an earlier run.
					this.Cells[x, y].Visible = false;

				}


			}

			// Destroy loading status...
			AdventureController.Controller.LoadingStatus = "Loading...";
		}

		/// <summary>
		/// Created on first use and shared by every Map through the static field, so all tile
		/// sprites from every map end up under one "[Tiles]" object placed at the origin.
		/// </summary>
		private static GameObject Tiles
		{
			get { if (_Tiles == null) { _Tiles = new GameObject("[Tiles]"); _Tiles.transform.position = new Vector3(0, 0, 0); } return _Tiles; }
		}

		/// <summary>
		/// Creates one sprite from the key "Atlas,Tile" and places it with the same grid-to-world
		/// formula Create uses for Center. The offsets are in world units rather than cells. The
		/// returned object becomes a bone in the caller's WallSkeleton.
		/// </summary>
		private GameObject PrepFloor(string Atlas, string Tile, float x, float y, float z, float xOffset = 0, float yOffset = 0, float zOffset = 0)
		{
			GameObject g = null;
			// Draw bottom of floor first...
			if (g == null)
			{
				g = SpriteManager.Instance.CreateReusableCollidableSprite(Atlas + "," + Tile, exPlane.Anchor.MidCenter);
				exSprite spr = g.GetComponent<exSprite>();
				spr.scale = new Vector2(1f, 1f);
				// The anchor is set to bottom-centre after creation, so the sprite's base rests on
				// the computed point and tall trees or walls extend upward from it.
				spr.anchor = exPlane.Anchor.BotCenter;
				g.transform.parent = Tiles.transform;
			}

			// Example on a 10 x 10 map: x = 2, y = 1.5 gives -315 + 126 = -189 across and -315 +
			// 94.5 = -220.5 up, before the offsets are added.
			g.transform.position = new Vector3(-((this.Width / 2f) * CellTileWidth) + (x * CellTileWidth) + xOffset, - ((this.Height / 2f) * CellTileHeight) + (y * CellTileHeight) + yOffset, z + zOffset);

			return g;

		}


		/// <summary>
		/// Tests every in-map cell within a square of side 2r + 1 centred on (px, py). For example,
		/// px = 5 and r = 2 covers x 3..7. It only ever reveals: cells already visible are left
		/// alone, and none are hidden again.
		/// </summary>
		public void CalculateVisibility(int px, int py, int r)
		{


			for (int x = px - r; x <= px + r; x++)
			{
				for (int y = py - r; y <= py + r; y++)
				{

					if (x >= 0 && y >= 0 && x < this.Width && y < this.Height)
					{
						// Skipping cells that are already visible avoids repeating the
						// line-of-sight walk for them.
						if (!Cells[x, y].Visible)
						{
							Cells[x, y].Visible = CalculateLOS(px, py, x, y);
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks a Bresenham line from (x0, y0) to (x1, y1) and returns false at the first
		/// occluding cell strictly between the endpoints. Example, (0,0) to (4,2): deltax 4, deltay
		/// 2, error starts at 2, and the cells tested are (1,0), (2,1) and (3,1). Both points must
		/// lie inside the grid, because Cells is indexed directly.
		/// </summary>
		public bool CalculateLOS(int x0, int y0, int x1, int y1)
		{
			// Steep lines have their axes swapped, so the loop always steps along the longer axis
			// and visits one cell per step.
			bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);

			// Bresenham-style line walk between the two cells

			if (steep)
			{
				int t;
				t = x0; // swap x0 and y0
				x0 = y0;
				y0 = t;

				t = x1; // swap x1 and y1
				x1 = y1;
				y1 = t;
			}
			int deltax = x1 - x0;
			int deltay = Math.Abs(y1 - y0);

			// The error starts at half the run, so the minor coordinate changes near the midpoint
			// of each step rather than at its start.
			int error = Math.Abs(deltax) / 2;
			int ystep;
			int lY = y0;
			if (y0 < y1)
			{ ystep = 1; }
			else
			{ ystep = -1; }

			Cell C;

			if (x0 > x1)
			{
				for (int lX = x0; lX >= x1; lX--)
				{

					if (steep)
					{
						// The coordinates were swapped for steep lines, so they are swapped back
						// when indexing the grid.
						C = Cells[lY, lX];
					}
					else
					{
						C = Cells[lX, lY];
					}


					// The endpoints are never tested, so an occluding target cell can still be
					// seen and the viewer's own cell never blocks.
					if (lX != x0 && lX != x1)
					{
						if (C.IsOccluding())
						{
							return false;
						}
					}
					// Every deltay subtracted moves toward the next minor-axis step; crossing
					// below zero takes the step and adds one full run back.
					error -= deltay;
					if (error < 0)
					{
						lY += ystep;
						error += Math.Abs(deltax);
					}
				}
			}
			else
			{
				for (int lX = x0; lX <= x1; lX++)
				{
					if (steep)
					{
						C = Cells[lY, lX];
					}
					else
					{
						C = Cells[lX, lY];
					}

					if (lX != x0 && lX != x1)
					{
						if (C.IsOccluding())
						{
							return false;
						}
					}
					error -= deltay;
					if (error < 0)
					{
						lY += ystep;
						error += Math.Abs(deltax);
					}
				}

			}

			return true;

		}

		/// <summary>
		/// Calls Destroy on each cell in column order. It relies on Init having filled every slot;
		/// the arrays themselves are kept.
		/// </summary>
		public void Destroy()
		{
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					Cells[x, y].Destroy();
				}
			}
		}

	}
}
