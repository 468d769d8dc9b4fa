/*
 * Represents one square of a Map grid: its wall and floor codes, its grid coordinates, a
 * world-space center, and the actors standing on it. Large actors are listed in every cell their
 * footprint covers. Neighbour queries resolve through ParentMap, either by stepping with compass
 * strings in GetCellFromDirection or by scanning a clipped square in GetAdjacentCells, and the
 * enemy, empty-cell and random pickers build on those lists. AddActor and RemoveActor change
 * Actors and clear the per-cell part caches that GetActorWithPart and GetObjectsWithPart fill
 * lazily. Visibility, particles, animations and navigation weights read the same wall, floor and
 * actor state.
 */
using System;
using System.Collections.Generic;
using QualeVel.Parts;
using QualeVel.Particles;
using UnityEngine;
using System.Linq;
using Wintellect.PowerCollections;

namespace QualeVel
{
	public class Cell
	{
		/// <summary>
		/// Named Wall codes: 0 is open floor; a column (5) blocks walking but not sight.
		/// </summary>
		public enum WallType { Empty = 0, Column = 5 }

		/// <summary>
		/// Picks a random hostile from the four orthogonal neighbours. GetOrdinalAdjacentEnemies
		/// already walks those neighbours in shuffled order, so element 0 is a random pick. Returns
		/// null when there is none.
		/// </summary>
		public Actor GetRandomOrdinalAdjacentEnemy()
		{
			List<Actor> _Result = GetOrdinalAdjacentEnemies();
			if (_Result == null || _Result.Count == 0) return null;
			return _Result[0];
		}

		/// <summary>
		/// Shuffles the square of radius Radius around this cell, with this cell excluded. Returns
		/// the first cell that is walkable (no wall, no positive floor, no Solid-tagged actor) and
		/// holds no combat object, or null when none qualifies.
		/// </summary>
		public Cell GetRandomAdjacentEmptyCell(int Radius = 1)
		{
			List<Cell> var_AdjacentCells = GetAdjacentCells(Radius, false);
			if (var_AdjacentCells == null || var_AdjacentCells.Count == 0)
			{
				return null;
			}
			Cell[] var_NewAdjacent = Algorithms.RandomShuffle<Cell>(var_AdjacentCells);
			foreach (Cell var_Cell in var_NewAdjacent)
			{
				if (var_Cell.IsWalkable() && var_Cell.IsEmpty())
				{
					return var_Cell;
				}
			}
			return null;
		}

		/// <summary>
		/// Among hostile actors in the eight surrounding cells, returns a random one whose physics
		/// Size is at most MaxSize. With the default of 2, actors of size 1 or 2 qualify. Returns
		/// null when no neighbour is hostile or all are larger.
		/// </summary>
		public Actor GetRandomAdjacentEnemy(int MaxSize = 2)
		{
			List<Actor> var_AdjacentEnemies = GetAdjacentEnemies();
			if (var_AdjacentEnemies == null || var_AdjacentEnemies.Count == 0)
			{
				return null;
			}
			Actor[] var_ShuffledEnemies = Algorithms.RandomShuffle<Actor>(var_AdjacentEnemies);
			foreach (Actor var_Actor in var_ShuffledEnemies)
			{
				if (var_Actor.pPhysics.Size <= MaxSize)
				{
					return var_Actor;
				}
			}
			return null;
		}

		/// <summary>
		/// Same selection as GetRandomAdjacentEnemy, but the candidate list already excludes actors
		/// whose IsBoss is true.
		/// </summary>
		public Actor GetRandomAdjacentNonBossEnemy(int MaxSize = 2)
		{
			List<Actor> var_AdjacentEnemies = GetAdjacentNonBossEnemies();
			if (var_AdjacentEnemies == null || var_AdjacentEnemies.Count == 0)
			{
				return null;
			}
			Actor[] var_ShuffledEnemies = Algorithms.RandomShuffle<Actor>(var_AdjacentEnemies);
			foreach (Actor var_Actor in var_ShuffledEnemies)
			{
				if (var_Actor.pPhysics.Size <= MaxSize)
				{
					return var_Actor;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects hostile combat objects from the orthogonal neighbours in shuffled order. The
		/// Contains check keeps a size-2 actor that spans two neighbouring cells from appearing
		/// twice.
		/// </summary>
		public List<Actor> GetOrdinalAdjacentEnemies()
		{
			List<Actor> var_AdjacentEnemies = new List<Actor>();
			foreach (Cell var_Cell in GetOrdinalAdjacentCells(true))
			{
				if (var_Cell.CombatObject != null && var_Cell.CombatObject.IsHostile() && !var_AdjacentEnemies.Contains(var_Cell.CombatObject))
				{
					var_AdjacentEnemies.Add(var_Cell.CombatObject);
				}
			}
			return var_AdjacentEnemies;
		}

		/// <summary>
		/// Same as the ordinal version but over all eight surrounding cells, in the column-major
		/// order of GetAdjacentCells, so the result is not shuffled.
		/// </summary>
		public List<Actor> GetAdjacentEnemies()
		{
			List<Actor> var_AdjacentEnemies = new List<Actor>();
			foreach (Cell var_Cell in GetAdjacentCells(1, false))
			{
				if (var_Cell.CombatObject != null && var_Cell.CombatObject.IsHostile() && !var_AdjacentEnemies.Contains(var_Cell.CombatObject))
				{
					var_AdjacentEnemies.Add(var_Cell.CombatObject);
				}
			}
			return var_AdjacentEnemies;
		}

		public List<Actor> GetAdjacentNonBossEnemies()
		{
			List<Actor> var_AdjacentEnemies = new List<Actor>();
			foreach (Cell var_Cell in GetAdjacentCells(1, false))
			{
				if (var_Cell.CombatObject != null && !var_Cell.CombatObject.IsBoss() && var_Cell.CombatObject.IsHostile() && !var_AdjacentEnemies.Contains(var_Cell.CombatObject))
				{
					var_AdjacentEnemies.Add(var_Cell.CombatObject);
				}
			}
			return var_AdjacentEnemies;
		}

		/// <summary>
		/// Any combat object in the eight surrounding cells, hostile or not, each listed once. A
		/// combat object is the player or an actor with a Combat part.
		/// </summary>
		public List<Actor> GetAdjacentActors()
		{
			List<Actor> var_AdjacentActors = new List<Actor>();
			foreach (Cell var_Actor in GetAdjacentCells(1, false))
			{
				if (var_Actor.CombatObject != null && !var_AdjacentActors.Contains(var_Actor.CombatObject))
				{
					var_AdjacentActors.Add(var_Actor.CombatObject);
				}
			}
			return var_AdjacentActors;
		}

		/// <summary>
		/// Radius 0 tests only this cell. Otherwise it returns a random cell within the radius,
		/// excluding this one, that passes IsEmpty, which ignores non-combat actors and Solid tags.
		/// Returns null when no cell does.
		/// </summary>
		public Cell GetEmptyCellWithin(int Radius)
		{
			List<Cell> var_AdjacentCells = GetAdjacentCells(Radius, false);
			Cell[] var_AdjacentCellsRandomized = Algorithms.RandomShuffle<Cell>(var_AdjacentCells);
			if (Radius == 0)
			{
				if (IsEmpty())
				{
					return this;
				}
				return null;
			}
			else
			{
				foreach (Cell var_Cell in var_AdjacentCellsRandomized)
				{
					if (var_Cell.IsEmpty())
					{
						return var_Cell;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Stricter form of GetEmptyCellWithin, because IsReallyEmpty requires the cell to hold no
		/// actors at all.
		/// </summary>
		public Cell GetReallyEmptyCellWithin(int Radius)
		{
			List<Cell> var_AdjacentCells = GetAdjacentCells(Radius, false);
			Cell[] var_AdjacentCellsRandomized = Algorithms.RandomShuffle<Cell>(var_AdjacentCells);
			if (Radius == 0)
			{
				if (IsReallyEmpty())
				{
					return this;
				}
				return null;
			}
			else
			{
				foreach (Cell var_Cell in var_AdjacentCellsRandomized)
				{
					if (var_Cell.IsReallyEmpty())
					{
						return var_Cell;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a random cell within the radius that does not block sight, so a column cell
		/// (Wall 5) can be returned. Radius 0 returns this cell without any test.
		/// </summary>
		public Cell GetCellWithin(int Radius)
		{
			List<Cell> var_AdjacentCells = GetAdjacentCells(Radius, false);
			Cell[] var_AdjacentCellsRandomized = Algorithms.RandomShuffle<Cell>(var_AdjacentCells);
			if (Radius == 0)
			{
				return this;
			}
			else
			{
				foreach (Cell var_Cell in var_AdjacentCellsRandomized)
				{
					if (!var_Cell.IsOccluding())
					{
						return var_Cell;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// True when there is no player to measure against, or when the player's cell is within
		/// Chebyshev distance 9. Example: player at (10,10) and this cell at (19,4) gives max(9,6)
		/// = 9, so contents still animate.
		/// </summary>
		public virtual bool AnimateContents()
		{
			return AdventureController.Controller == null || AdventureController.Controller.Player == null || AdventureController.Controller.Player.CurrentCell == null || DistanceTo(AdventureController.Controller.Player.CurrentCell) <= 9;
		}

		/// <summary>
		/// Fires on a snapshot of Actors so handlers that add, remove or destroy actors do not
		/// alter the list being enumerated. Always returns true.
		/// </summary>
		public bool FireEvent(string EventID)
		{
			ActorEvent var_Event = new ActorEvent(EventID);
			List<Actor> var_ActorList = new List<Actor>(Actors);
			foreach (Actor var_Actor in var_ActorList)
			{
				var_Actor.FireEvent(var_Event, false);
			}
			return true;
		}

		public bool HasStairs()
		{
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.HasPart("Stairs"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Counts any non-player actor with a Combat part, without calling IsHostile.
		/// </summary>
		public bool HasHostile()
		{
			foreach (Actor var_Actor in Actors)
			{
				if (!var_Actor.IsPlayer() && var_Actor.HasPart("Combat"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only a Chest part that is not yet Opened counts.
		/// </summary>
		public bool HasChest()
		{
			foreach (Actor var_Actor in Actors)
			{
				if (!var_Actor.IsPlayer() && var_Actor.HasPart("Chest") && !(var_Actor.GetPart<Chest>().Opened))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasActorWithPart(string Part)
		{
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.HasPart(Part))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasActor(string Blueprint)
		{
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.Blueprint == Blueprint)
				{
					return true;
				}
			}
			return false;
		}

		public Vector3 Center
		{
			get
			{
				return _Center;
			}
			set
			{
				_Center = value;
			}
		}

		/// <summary>
		/// Does nothing when the Gore preference is 0 (its default is 1). Each of Amount iterations
		/// spawns one gore sprite tinted C, launched from Center toward a point 4000 to 7000 units
		/// below it. Its speed is Random(300, 500) times Velocity. A Splatterstyle other than
		/// "chunk" or "droplet" spawns nothing.
		/// </summary>
		public void Bloodsplatter(Color C, int Amount, float Life, float Velocity, float HVelocity, float Gravity, string Splatterstyle = "chunk")
		{
			if (Rules.GetPrefInt("Gore", 1) == 0)
			{
				return;
			}
			for (int var_I = 0; var_I < Amount; var_I++)
			{
				if (Splatterstyle == "chunk")
				{
					ParticleManager.AddGore("BaseAtlas1,splatter" + Rules.Random(1, 5), Life, Center, 90f, 45, new Vector3(Center.x, Center.y + Rules.Random(-7000, -4000), 0f), Rules.Random(300, 500) * Velocity, 3500f, null, C);
				}
				else if (Splatterstyle == "droplet")
				{
					ParticleManager.AddGore("BaseAtlas1,splat" + Rules.Random(1, 3) + "grey", Life, Center, 90f, 45, new Vector3(Center.x, Center.y + Rules.Random(-7000, -4000), 0f), Rules.Random(300, 500) * Velocity, 3500f, null, C);
				}
			}
		}

		/// <summary>
		/// Actors are copied to an array first so Bubbles handlers may change the cell's actor
		/// list. The poison animation sits 50 units toward negative z from Center.
		/// </summary>
		public void Bubbles(float Delay = 0f)
		{
			Actor[] var_Actors = Actors.ToArray<Actor>();
			foreach (Actor var_Actor in var_Actors)
			{
				var_Actor.FireEvent("Bubbles");
			}
			PlayOneoffAnimation("spells/poison", Delay, new Vector3(0f, 0f, -50f), null, false);
		}

		/// <summary>
		/// Each actor gets the Flames event before the ground animation plays. Only the first actor
		/// with the Web blueprint is destroyed per call.
		/// </summary>
		public void Flames(float Delay = 0f, bool bFrost = false)
		{
			Actor[] var_Actors = Actors.ToArray<Actor>();
			foreach (Actor var_Actor in var_Actors)
			{
				var_Actor.FireEvent("Flames");
			}
			if (bFrost)
			{
				PlayOneoffAnimation("spells/groundice", Delay, new Vector3(0f, 0f, -50f), null, false);
			}
			else
			{
				PlayOneoffAnimation("spells/groundfire", Delay, new Vector3(0f, 0f, -50f), null, false);
			}
			if (HasActor("Web"))
			{
				GetActorWithBlueprint("Web").Destroy();
			}
		}

		/// <summary>
		/// Creates a standalone "Object" actor at Center plus Offset, and does not add it to any
		/// cell's Actors. The AnimationOneshot part plays the animation after Delay and receives
		/// AfterAnimation.
		/// </summary>
		public void PlayOneoffAnimation(string Animation, float Delay, Vector3 Offset, Action AfterAnimation = null, bool bFlip = false)
		{
			Actor var_Animation = ActorFactory.Factory.CreateObject("Object");
			var_Animation.WorldPosition = Center + Offset;
			var_Animation.Visible = true;
			var_Animation.AddPart(new QualeVel.Parts.AnimationOneshot(Animation, Delay, AfterAnimation, false, false));
			if (bFlip)
			{
				var_Animation.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Flipped;
			}
		}

		/// <summary>
		/// Center with z fixed at 5, whatever Center.z holds.
		/// </summary>
		public Vector3 ParticlePosition
		{
			get
			{
				return new Vector3(Center.x, Center.y, 5f);
			}
		}

		/// <summary>
		/// Returns a path cost for Looker entering this cell: Max means blocked, 99 means another
		/// non-player combatant is there, and 0 means free. A size-2 looker also covers the east,
		/// north and north-east cells. Walls in those cells give Max, or 100 for the north-east
		/// one, unless the looker is a Ghost. Other combatants there give 99. The MagicArrow looker
		/// ignores floor codes, is stopped only by walls, and gets -150 for an occupied cell.
		/// </summary>
		public int CalculateNavigationWeight(Actor Looker, int Max)
		{
			if (Looker != FindPath.MagicArrow)
			{
				if (Looker.pPhysics.Size == 2)
				{
					if (x < ParentMap.Width - 1 && ParentMap.Cells[x + 1, y].Wall > 0 && !Looker.pPhysics.Ghost)
					{
						return Max;
					}
					if (x < ParentMap.Width - 1 && ParentMap.Cells[x + 1, y].CombatObject != null && ParentMap.Cells[x + 1, y].CombatObject != Looker && !ParentMap.Cells[x + 1, y].CombatObject.IsPlayer())
					{
						return 99;
					}
					if (y < ParentMap.Height - 1 && ParentMap.Cells[x, y + 1].Wall > 0 && !Looker.pPhysics.Ghost)
					{
						return Max;
					}
					if (y < ParentMap.Height - 1 && ParentMap.Cells[x, y + 1].CombatObject != null && ParentMap.Cells[x, y + 1].CombatObject != Looker && !ParentMap.Cells[x, y + 1].CombatObject.IsPlayer())
					{
						return 99;
					}
					if (x < ParentMap.Width - 1 && y < ParentMap.Height - 1 && ParentMap.Cells[x + 1, y + 1].Wall > 0 && !Looker.pPhysics.Ghost)
					{
						return 100;
					}
					if (x < ParentMap.Width - 1 && y < ParentMap.Height - 1 && ParentMap.Cells[x + 1, y + 1].CombatObject != null && ParentMap.Cells[x + 1, y + 1].CombatObject != Looker && !ParentMap.Cells[x + 1, y + 1].CombatObject.IsPlayer())
					{
						return 99;
					}
				}
				// For ordinary lookers a positive Floor blocks just like a wall, matching
				// IsWalkable. Ghost lookers skip both checks.
				if (Floor > 0 && !Looker.pPhysics.Ghost)
				{
					return Max;
				}
				if (Wall > 0 && !Looker.pPhysics.Ghost)
				{
					return Max;
				}
			}
			else if (Wall > 0)
			{
				return Max;
			}
			// Solid-tagged actors give Max for every looker, ghosts and MagicArrow included.
			if (GetActorWithTag("Solid").Count > 0)
			{
				return Max;
			}
			// The Looker itself and the player are never counted as obstacles here.
			if (CombatObject != null && CombatObject != Looker && !CombatObject.IsPlayer())
			{
				if (Looker == FindPath.MagicArrow)
				{
					return -150;
				}
				return 99;
			}
			return 0;
		}

		/// <summary>
		/// The setter does work only when the value changes. It flags the minimap for redraw, shows
		/// or hides the wall skeleton, and resets each wall bone to full alpha when shown. It then
		/// pushes the value to every actor and restarts each actor's idle animation. FogManager is
		/// told on every set, changed or not.
		/// </summary>
		public bool Visible
		{
			get
			{
				return _Visible;
			}
			set
			{
				if (_Visible != value)
				{
					bInvalidateMinimap = true;
					WallSkeleton.Visible = value;
					if (value)
					{
						foreach (Bone var_Bone in WallSkeleton.Bones)
						{
							LeanTween.SetAlpha(var_Bone.BoneObject, 1f);
						}
					}
					foreach (Actor var_Actor in Actors)
					{
						var_Actor.Visible = value;
						var_Actor.pPhysics.Skeleton.PlaySpriterTagAnimation("Animation_Idle", null);
					}
				}
				_Visible = value;
				QualeVel.Parts.FogManager.CellVisChange(x, y, value);
			}
		}

		/// <summary>
		/// First actor in Actors order that is the player or has a Combat part, so an earlier
		/// combat actor wins over a later-listed player.
		/// </summary>
		public Actor CombatObject
		{
			get
			{
				foreach (Actor var_Actor in Actors)
				{
					if (var_Actor.IsPlayer())
					{
						return var_Actor;
					}
					if (var_Actor.HasPart("Combat"))
					{
						return var_Actor;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Compass direction from this cell to Target, with y growing northward as in
		/// GetCellFromDirection. The same cell gives "." and a null Target gives "E". Example:
		/// (3,3) to (5,1) gives "SE".
		/// </summary>
		public string GetDirectionFromCell(Cell Target)
		{
			if (Target == null)
			{
				return "E";
			}
			if (x == Target.x)
			{
				if (y == Target.y)
				{
					return ".";
				}
				if (y < Target.y)
				{
					return "N";
				}
				return "S";
			}
			if (x < Target.x)
			{
				if (y == Target.y)
				{
					return "E";
				}
				if (y < Target.y)
				{
					return "NE";
				}
				return "SE";
			}
			if (y == Target.y)
			{
				return "W";
			}
			if (y < Target.y)
			{
				return "NW";
			}
			return "SW";
		}

		/// <summary>
		/// Walks up to n steps in Direction and returns the first cell whose Wall is nonzero (the
		/// wall cell itself). If the map edge comes first it returns the last in-bounds cell,
		/// otherwise the cell reached after n steps. Example: from (2,2) east with n = 5 and a wall
		/// at (4,2) it returns (4,2). An n of 0 or less returns this cell.
		/// </summary>
		public virtual Cell GetSolidCellFromDirection(string Direction, int n)
		{
			Cell var_CellToReturn = this;
			for (int var_I = 0; var_I < n; var_I++)
			{
				Cell var_TestCell = var_CellToReturn.GetCellFromDirection(Direction);
				if (var_TestCell == null)
				{
					return var_CellToReturn;
				}
				if (var_TestCell.Wall != 0)
				{
					return var_TestCell;
				}
				var_CellToReturn = var_TestCell;
			}
			return var_CellToReturn;
		}

		/// <summary>
		/// Like GetSolidCellFromDirection without the wall stop, clamping at the map edge. From
		/// (1,1), stepping "W" 5 times returns (0,1).
		/// </summary>
		public virtual Cell GetCellFromDirection(string Direction, int n)
		{
			Cell var_CellToReturn = this;
			for (int var_I = 0; var_I < n; var_I++)
			{
				Cell var_TestCell = var_CellToReturn.GetCellFromDirection(Direction);
				if (var_TestCell == null)
				{
					return var_CellToReturn;
				}
				var_CellToReturn = var_TestCell;
			}
			return var_CellToReturn;
		}

		/// <summary>
		/// Maps a compass string to one step, with "N" increasing y, and returns null when the step
		/// leaves the map. "." returns this cell. "U" and "D" change only the depth value, which
		/// the lookup does not use, so they return the cell at this x and y, as does any
		/// unrecognised string.
		/// </summary>
		public virtual Cell GetCellFromDirection(string Direction)
		{
			int var_NewX = x;
			int var_NewY = y;
			int var_NewZ = ParentMap.Depth;
			if (Direction == ".")
			{
				return this;
			}
			if (Direction == "N")
			{
				var_NewY++;
			}
			else if (Direction == "S")
			{
				var_NewY--;
			}
			else if (Direction == "W")
			{
				var_NewX--;
			}
			else if (Direction == "E")
			{
				var_NewX++;
			}
			else if (Direction == "NW")
			{
				var_NewX--;
				var_NewY++;
			}
			else if (Direction == "NE")
			{
				var_NewX++;
				var_NewY++;
			}
			else if (Direction == "SW")
			{
				var_NewX--;
				var_NewY--;
			}
			else if (Direction == "SE")
			{
				var_NewX++;
				var_NewY--;
			}
			else if (Direction == "U")
			{
				var_NewZ--;
			}
			else if (Direction == "D")
			{
				var_NewZ++;
			}
			if (var_NewX < 0)
			{
				return null;
			}
			if (var_NewX >= ParentMap.Width)
			{
				return null;
			}
			if (var_NewY < 0)
			{
				return null;
			}
			if (var_NewY >= ParentMap.Height)
			{
				return null;
			}
			return ParentMap.Cells[var_NewX, var_NewY];
		}

		/// <summary>
		/// Appends this cell first, then each in-bounds neighbour in DirectionList order, giving up
		/// to 9 entries. Return is not cleared, so entries accumulate across calls.
		/// </summary>
		public void QuickGetAdjacentCells(List<Cell> Return, bool bLocalOnly)
		{
			Return.Add(this);
			string[] var_Directions = Cell.DirectionList;
			foreach (string var_Direction in var_Directions)
			{
				Cell var_C = GetCellFromDirection(var_Direction);
				if (var_C != null)
				{
					Return.Add(var_C);
				}
			}
		}

		/// <summary>
		/// Up to eight in-bounds neighbours in DirectionList order, with this cell excluded.
		/// </summary>
		public List<Cell> GetFullAdjacentCells()
		{
			List<Cell> var_Cells = new List<Cell>();
			string[] var_Directions = Cell.DirectionList;
			foreach (string var_Direction in var_Directions)
			{
				Cell var_C = GetCellFromDirection(var_Direction);
				if (var_C != null)
				{
					var_Cells.Add(var_C);
				}
			}
			return var_Cells;
		}

		/// <summary>
		/// Only the four orthogonal neighbours, added in the order west, east, south, north. The
		/// bounds checks skip those off the map.
		/// </summary>
		public List<Cell> GetAdjacentCells()
		{
			List<Cell> var_Result = new List<Cell>();
			if (x > 0)
			{
				var_Result.Add(ParentMap.GetCell(x - 1, y));
			}
			if (x < ParentMap.Width - 1)
			{
				var_Result.Add(ParentMap.GetCell(x + 1, y));
			}
			if (y > 0)
			{
				var_Result.Add(ParentMap.GetCell(x, y - 1));
			}
			if (y < ParentMap.Height - 1)
			{
				var_Result.Add(ParentMap.GetCell(x, y + 1));
			}
			return var_Result;
		}

		/// <summary>
		/// The list overload appends this cell at the end of the radius-1 square, and the Remove
		/// takes it out again, leaving up to eight neighbours.
		/// </summary>
		public List<Cell> GetAllAdjacentCells()
		{
			List<Cell> var_AdjacentCells = new List<Cell>();
			GetAdjacentCells(1, var_AdjacentCells);
			if (var_AdjacentCells.Contains(this))
			{
				var_AdjacentCells.Remove(this);
			}
			return var_AdjacentCells;
		}

		/// <summary>
		/// The radius-1 list overload already appends this cell, so the Contains check normally
		/// finds it and nothing is added.
		/// </summary>
		public List<Cell> GetAllAdjacentCellsIncludingThis()
		{
			List<Cell> var_AdjacentCells = new List<Cell>();
			GetAdjacentCells(1, var_AdjacentCells);
			if (!var_AdjacentCells.Contains(this))
			{
				var_AdjacentCells.Add(this);
			}
			return var_AdjacentCells;
		}

		/// <summary>
		/// Appends to Return rather than replacing it, with this cell as the last entry.
		/// </summary>
		public void GetAdjacentCells(int Radius, List<Cell> Return)
		{
			Return.AddRange(GetAdjacentCells(Radius, true));
		}

		/// <summary>
		/// The N, E, S and W neighbours that exist. With bRandom the list is shuffled into a new
		/// list.
		/// </summary>
		public List<Cell> GetOrdinalAdjacentCells(bool bRandom = false)
		{
			List<Cell> var_AdjacentCells = new List<Cell>();
			string[] var_Directions = Cell.DirectionListOrdinalOnly;
			foreach (string var_Direction in var_Directions)
			{
				Cell var_C = GetCellFromDirection(var_Direction);
				if (var_C != null)
				{
					var_AdjacentCells.Add(var_C);
				}
			}
			if (bRandom)
			{
				Cell[] var_Shuffled = Algorithms.RandomShuffle<Cell>(var_AdjacentCells);
				return new List<Cell>(var_Shuffled);
			}
			return var_AdjacentCells;
		}

		/// <summary>
		/// Neighbours in DirectionList order that pass IsEmpty: no wall, no positive floor and no
		/// combat object.
		/// </summary>
		public List<Cell> GetEmptyAdjacentCells()
		{
			List<Cell> var_AdjacentCells = new List<Cell>();
			string[] var_Directions = Cell.DirectionList;
			foreach (string var_Direction in var_Directions)
			{
				Cell var_C = GetCellFromDirection(var_Direction);
				if (var_C != null && var_C.IsEmpty())
				{
					var_AdjacentCells.Add(var_C);
				}
			}
			return var_AdjacentCells;
		}

		/// <summary>
		/// Scans the square from (x - Radius, y - Radius) to (x + Radius, y + Radius), clipped to
		/// the map, column by column. It skips this cell and appends it at the end when
		/// bIncludeThis is set. Example: at (0,0) with Radius 1 on a 10 by 10 map, x and y each run
		/// 0..1, giving 3 cells. Radius 0 yields an empty list unless bIncludeThis is set.
		/// </summary>
		public List<Cell> GetAdjacentCells(int Radius, bool bIncludeThis = false)
		{
			List<Cell> var_AdjacentCells = new List<Cell>();
			for (int var_X = Math.Max(x - Radius, 0); var_X <= x + Radius && var_X <= ParentMap.Width - 1; var_X++)
			{
				for (int var_Y = Math.Max(y - Radius, 0); var_Y <= y + Radius && var_Y <= ParentMap.Height - 1; var_Y++)
				{
					Cell var_Cell = ParentMap.GetCell(var_X, var_Y);
					if (var_Cell != this)
					{
						var_AdjacentCells.Add(var_Cell);
					}
				}
			}
			if (bIncludeThis)
			{
				var_AdjacentCells.Add(this);
			}
			return var_AdjacentCells;
		}

		/// <summary>
		/// Returns 9999999 when the actor, its physics or its cell is missing. Otherwise it returns
		/// the Chebyshev distance to the actor's current cell, which gives 999999 across maps.
		/// </summary>
		public int DistanceTo(Actor A)
		{
			if (A == null)
			{
				return 9999999;
			}
			if (A.pPhysics == null)
			{
				return 9999999;
			}
			if (A.CurrentCell == null)
			{
				return 9999999;
			}
			return DistanceTo(A.CurrentCell);
		}

		/// <summary>
		/// Manhattan distance: (2,3) to (5,4) gives 3 + 1 = 4. A null cell or a cell on another map
		/// gives 999999.
		/// </summary>
		public int SumDistanceTo(Cell C)
		{
			if (C == null)
			{
				return 999999;
			}
			if (C.ParentMap != ParentMap)
			{
				return 999999;
			}
			return Math.Abs(C.x - x) + Math.Abs(C.y - y);
		}

		/// <summary>
		/// Chebyshev distance, so a diagonal step counts as 1: (2,3) to (5,4) gives max(3,1) = 3. A
		/// null cell or a cell on another map gives 999999.
		/// </summary>
		public int DistanceTo(Cell C)
		{
			if (C == null)
			{
				return 999999;
			}
			if (C.ParentMap != ParentMap)
			{
				return 999999;
			}
			return Math.Max(Math.Abs(C.x - x), Math.Abs(C.y - y));
		}

		public virtual List<Actor> GetActorWithRegisteredEvent(string EventName)
		{
			List<Actor> var_Result = new List<Actor>();
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.HasRegisteredEvent(EventName))
				{
					var_Result.Add(var_Actor);
				}
			}
			return var_Result;
		}

		/// <summary>
		/// First actor in Actors order whose Blueprint matches exactly, or null when none does.
		/// </summary>
		public virtual Actor GetActorWithBlueprint(string Blueprint)
		{
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.Blueprint == Blueprint)
				{
					return var_Actor;
				}
			}
			return null;
		}

		public virtual List<Actor> GetActorWithTag(string TagName)
		{
			List<Actor> var_Result = new List<Actor>();
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.HasTag(TagName))
				{
					var_Result.Add(var_Actor);
				}
			}
			return var_Result;
		}

		public virtual List<Actor> GetActorWithProperty(string PropertyName)
		{
			List<Actor> var_Result = new List<Actor>();
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.Property.ContainsKey(PropertyName))
				{
					var_Result.Add(var_Actor);
				}
			}
			return var_Result;
		}

		/// <summary>
		/// WithPart and WithoutPart are comma-separated part names. An actor is added once for each
		/// listed WithPart it has, provided it has none of the WithoutPart names. With WithPart
		/// "Combat,Chest", an actor holding both parts appears twice.
		/// </summary>
		public virtual List<Actor> GetActorWithPartWithoutPart(string WithPart, string WithoutPart)
		{
			List<Actor> var_Result = new List<Actor>();
			foreach (Actor var_Actor in Actors)
			{
				string[] var_WithParts = WithPart.Split(new char[]
				{
					','
				});
				for (int var_I = 0; var_I < var_WithParts.Length; var_I++)
				{
					string var_Part = var_WithParts[var_I];
					if (var_Actor.GetPart(var_Part) != null)
					{
						bool var_WithoutOkay = true;
						string[] var_WithoutParts = WithoutPart.Split(new char[]
						{
							','
						});
						for (int var_j = 0; var_j < var_WithoutParts.Length; var_j++)
						{
							string var_WithoutPartJ = var_WithoutParts[var_j];
							if (var_Actor.HasPart(var_WithoutPartJ))
							{
								var_WithoutOkay = false;
								break;
							}
						}
						if (var_WithoutOkay)
						{
							var_Result.Add(var_Actor);
						}
					}
				}
			}
			return var_Result;
		}

		/// <summary>
		/// Results are cached per part name until an actor enters or leaves this cell. The returned
		/// list is the cached instance itself.
		/// </summary>
		public virtual List<Actor> GetActorWithPart(string PartName)
		{
			List<Actor> var_Result = null;
			if (ActorWithPartCache.TryGetValue(PartName, out var_Result))
			{
				return var_Result;
			}
			var_Result = new List<Actor>();
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.GetPart(PartName) != null)
				{
					var_Result.Add(var_Actor);
				}
			}
			// The entry is stored even when the list is empty, so repeat lookups skip the scan
			// until AddActor or RemoveActor clears the cache.
			ActorWithPartCache.Add(PartName, var_Result);
			return var_Result;
		}

		public bool IsVisible()
		{
			return Visible;
		}

		/// <summary>
		/// Ignores combat occupants but rejects walls, positive floor codes and Solid-tagged
		/// actors. IsEmpty also excludes occupied cells.
		/// </summary>
		public bool IsWalkable()
		{
			return Wall == 0 && Floor <= 0 && GetActorWithTag("Solid").Count == 0;
		}

		/// <summary>
		/// A column does not block sight, and every other positive wall value does.
		/// </summary>
		public bool IsOccluding()
		{
			// Examples: Wall 5 gives false, Wall 3 gives true and Wall 0 gives false.
			return Wall != (int)WallType.Column && Wall > 0;
		}

		public bool IsGraveyard()
		{
			return false;
		}

		/// <summary>
		/// Adds half a unit to Center on x and y and keeps the camera's current z.
		/// </summary>
		public void CenterCamera()
		{
			AdventureController.Controller.MapCamera.transform.position = new Vector3(Center.x + 0.5f, Center.y + 0.5f, AdventureController.Controller.MapCamera.transform.position.z);
		}

		public void Create(byte Floor, byte Wall, int x, int y)
		{
			Destroy();
		}

		/// <summary>
		/// Actors are copied first because destroying an actor may remove it from this list. The
		/// wall skeleton is destroyed only if present.
		/// </summary>
		public void Destroy()
		{
			Actor[] var_Actors = Actors.ToArray<Actor>();
			foreach (Actor var_Actor in var_Actors)
			{
				var_Actor.Destroy();
			}
			if (WallSkeleton != null)
			{
				WallSkeleton.Destroy();
			}
		}

		/// <summary>
		/// Creates the actor from its blueprint through ActorFactory, then places it with
		/// AddActor(Actor), which returns the instance.
		/// </summary>
		public virtual Actor AddActor(string Blueprint)
		{
			return AddActor(ActorFactory.Factory.CreateObject(Blueprint));
		}

		/// <summary>
		/// Recomputes the map's visibility from this cell using the shared
		/// AdventureController.Visibility setting.
		/// </summary>
		public void CalculateVisibilityFromHere()
		{
			ParentMap.CalculateVisibility(x, y, AdventureController.Visibility);
		}

		/// <summary>
		/// Dead or destroyed actors are returned unchanged and are not placed. Otherwise the actor
		/// walks to Center shifted by the blueprint's XCellOffset, YCellOffset and ZCellOffset
		/// tags, where Convert.ToInt32 throws on non-integer text. It then takes this cell as
		/// CurrentCell and inherits the cell's visibility.
		/// </summary>
		public virtual Actor AddActor(Actor A)
		{
			if (A.bDestroyed || A.Dead)
			{
				return A;
			}
			bInvalidateMinimap = true;
			A.Visible = true;
			int var_YOffset = 0;
			int var_XOffset = 0;
			int var_ZOffset = 0;
			string var_YOffsetTag = A.GetBlueprint().GetTag("YCellOffset", string.Empty);
			if (var_YOffsetTag != string.Empty)
			{
				var_YOffset = Convert.ToInt32(var_YOffsetTag);
			}
			string var_XOffsetTag = A.GetBlueprint().GetTag("XCellOffset", string.Empty);
			if (var_XOffsetTag != string.Empty)
			{
				var_XOffset = Convert.ToInt32(var_XOffsetTag);
			}
			string var_ZOffsetTag = A.GetBlueprint().GetTag("ZCellOffset", string.Empty);
			if (var_ZOffsetTag != string.Empty)
			{
				var_ZOffset = Convert.ToInt32(var_ZOffsetTag);
			}
			A.WalkTo(new Vector3(Center.x + var_XOffset, Center.y + var_YOffset, Center.z + var_ZOffset));
			A.CurrentCell = this;
			A.Visible = Visible;
			// Registers a Size by Size footprint anchored here and extending east and north in
			// each existing cell. A size-2 actor at (4,4) lands in (4,4), (5,4), (4,5) and (5,5).
			// Each touched cell's part caches are cleared.
			for (int var_X = x; var_X < x + A.pPhysics.Size; var_X++)
			{
				for (int var_Y = y; var_Y < y + A.pPhysics.Size; var_Y++)
				{
					Cell var_CellToModify = ParentMap.GetCell(var_X, var_Y);
					if (var_CellToModify != null && !var_CellToModify.Actors.Contains(A))
					{
						var_CellToModify.Actors.Add(A);
						var_CellToModify.ActorWithPartCache.Clear();
						var_CellToModify.ObjectsWithPartCache.Clear();
					}
				}
			}
			// The snapshot is taken after A is added, so it includes A. The player receives its
			// own PlayerEnteredCell, while ActorEnteredCell skips A.
			Actor[] var_ActorCopyArray = new Actor[Actors.Count];
			Actors.CopyTo(var_ActorCopyArray);
			if (A.IsPlayer())
			{
				foreach (Actor var_Actor in var_ActorCopyArray)
				{
					var_Actor.FireEvent("PlayerEnteredCell");
				}
				// Only for the player: visibility is recomputed, the footstep plays unless
				// globally muted, and the camera recenters.
				CalculateVisibilityFromHere();
				if (!bMutePlayerFootstep)
				{
					A.PlaySound(FootstepSound, 0.1f, 0.5f);
				}
				A.CenterCamera();
			}
			foreach (Actor var_Actor in var_ActorCopyArray)
			{
				if (var_Actor != A)
				{
					var_Actor.FireEvent(new ActorEvent("ActorEnteredCell", "Actor", A), false);
				}
			}
			// A visible size-2 actor also makes the north, east and north-east cells of its
			// footprint visible.
			if (A.pPhysics != null && A.Visible && A.pPhysics.Size == 2 && A.CurrentCell != null)
			{
				Cell var_NorthCell = A.CurrentCell.GetCellFromDirection("N");
				Cell var_EastCell = A.CurrentCell.GetCellFromDirection("E");
				Cell var_NorthEastCell = null;
				if (var_NorthCell != null)
				{
					var_NorthEastCell = var_NorthCell.GetCellFromDirection("E");
				}
				if (var_NorthCell != null)
				{
					var_NorthCell.Visible = true;
				}
				if (var_EastCell != null)
				{
					var_EastCell.Visible = true;
				}
				if (var_NorthEastCell != null)
				{
					var_NorthEastCell.Visible = true;
				}
			}
			A.FireEvent("EnteredCell");
			return A;
		}

		/// <summary>
		/// When the player leaves, fires PlayerLeavingCell on the other actors before removal. The
		/// footprint is computed from this cell as in AddActor, so the method must be called on the
		/// actor's anchor cell to clear every covered cell. CurrentCell is left unchanged.
		/// </summary>
		public virtual void RemoveActor(Actor A)
		{
			bInvalidateMinimap = true;
			if (A.IsPlayer())
			{
				foreach (Actor var_Actor in Actors)
				{
					if (!var_Actor.IsPlayer())
					{
						var_Actor.FireEvent("PlayerLeavingCell");
					}
				}
			}
			for (int var_X = x; var_X < x + A.pPhysics.Size; var_X++)
			{
				for (int var_Y = y; var_Y < y + A.pPhysics.Size; var_Y++)
				{
					Cell var_CellToModify = ParentMap.GetCell(var_X, var_Y);
					if (var_CellToModify != null && var_CellToModify.Actors.Contains(A))
					{
						var_CellToModify.Actors.Remove(A);
						var_CellToModify.ActorWithPartCache.Clear();
						var_CellToModify.ObjectsWithPartCache.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Only a combat object counts as an occupant, and other actors do not.
		/// </summary>
		public bool IsUnoccupied()
		{
			return Wall == 0 && CombatObject == null && Floor <= 0;
		}

		public bool IsEmpty()
		{
			return IsUnoccupied();
		}

		/// <summary>
		/// Any actor at all, combat or not, makes the cell not really empty.
		/// </summary>
		public bool IsReallyEmpty()
		{
			return Wall == 0 && Actors.Count == 0 && Floor <= 0;
		}

		/// <summary>
		/// Same lazy caching as GetActorWithPart, in a separate dictionary. Both caches are cleared
		/// together when actors enter or leave, and callers share the returned list.
		/// </summary>
		public virtual List<Actor> GetObjectsWithPart(string PartName)
		{
			List<Actor> var_Result = null;
			if (ObjectsWithPartCache.TryGetValue(PartName, out var_Result))
			{
				return var_Result;
			}
			var_Result = new List<Actor>();
			foreach (Actor var_Actor in Actors)
			{
				if (var_Actor.GetPart(PartName) != null)
				{
					var_Result.Add(var_Actor);
				}
			}
			ObjectsWithPartCache.Add(PartName, var_Result);
			return var_Result;
		}

		/// <summary>
		/// Eight directions clockwise from north-west. Several neighbour queries return cells in
		/// this order.
		/// </summary>
		public static string[] DirectionList = new string[]
		{
			"NW",
			"N",
			"NE",
			"E",
			"SE",
			"S",
			"SW",
			"W"
		};

		/// <summary>
		/// Orthogonal directions only, clockwise from north.
		/// </summary>
		public static string[] DirectionListOrdinalOnly = new string[]
		{
			"N",
			"E",
			"S",
			"W"
		};

		/// <summary>
		/// Positive values block walking and ordinary pathing, while 0 or negative is passable.
		/// </summary>
		public int Floor;

		/// <summary>
		/// 0 is open. Any nonzero value blocks walking and stops GetSolidCellFromDirection, and
		/// positive values other than Column also block sight.
		/// </summary>
		public int Wall;

		/// <summary>
		/// Grid column; together with y it indexes ParentMap.Cells.
		/// </summary>
		public int x;

		/// <summary>
		/// Grid row, growing toward "N".
		/// </summary>
		public int y;

		/// <summary>
		/// Backing field for Center, the world-space point actors walk to and effects spawn at.
		/// </summary>
		public Vector3 _Center;

		public Map ParentMap;

		public Skeleton WallSkeleton;

		public string StartupObject;

		/// <summary>
		/// Set whenever visibility or contents change; starts true.
		/// </summary>
		public bool bInvalidateMinimap = true;

		public string FootstepSound = "Footstep Grass";

		/// <summary>
		/// Starts visible, so setting a fresh cell to true leaves its skeleton and actors
		/// untouched.
		/// </summary>
		private bool _Visible = true;

		/// <summary>
		/// Maps a part name to the cached actor list for GetActorWithPart. AddActor and RemoveActor
		/// clear it on every cell of a footprint.
		/// </summary>
		private Dictionary<string, List<Actor>> ActorWithPartCache = new Dictionary<string, List<Actor>>();

		/// <summary>
		/// Includes actors anchored in another cell whose footprint covers this one.
		/// </summary>
		public List<Actor> Actors = new List<Actor>();

		private Dictionary<string, List<Actor>> ObjectsWithPartCache = new Dictionary<string, List<Actor>>();
		
		/// <summary>
		/// Static, so muting applies to player moves into any cell.
		/// </summary>
		public static bool bMutePlayerFootstep = false;
	}
}
