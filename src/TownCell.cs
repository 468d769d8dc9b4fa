using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// One diamond tile of the town. A placed thing with a "TownSize" tag ("x,y") covers the block of cells from
	/// its own cell toward +x and +y; a cell is free to build on while no placed thing covers it. Iso directions
	/// are on screen: "N" is up a whole tile (x+1, y+1), "E" right (x+1, y-1).
	/// </summary>
	public class TownCell : Cell
	{
		public TownMap Town;

		public TownCell(TownMap _Town, int _x, int _y)
		{
			Town = _Town;
			x = _x;
			y = _y;
			Center = Town.CellCenter(x, y);
		}

		public static readonly Dictionary<string, Vector2i> IsoSteps = new Dictionary<string, Vector2i>
		{
			{ "N", new Vector2i(1, 1) },
			{ "S", new Vector2i(-1, -1) },
			{ "E", new Vector2i(1, -1) },
			{ "W", new Vector2i(-1, 1) },
			{ "NE", new Vector2i(1, 0) },
			{ "NW", new Vector2i(0, 1) },
			{ "SE", new Vector2i(0, -1) },
			{ "SW", new Vector2i(-1, 0) },
		};

		/// <summary>
		/// The neighbour that way on screen, or null off the map.
		/// </summary>
		public TownCell GetIsoCellFromDirection(string Direction)
		{
			Vector2i Step = IsoSteps[Direction];
			return Town.GetCell(x + Step.x, y + Step.y);
		}

		/// <summary>
		/// The cells of a Width by Height footprint standing on this cell; cells off the map are left out.
		/// </summary>
		public IEnumerable<TownCell> GetIsoBlock(int Width, int Height)
		{
			for (int X = x; X < x + Width; X++)
			{
				for (int Y = y; Y < y + Height; Y++)
				{
					TownCell C = Town.GetCell(X, Y);
					if (C != null)
					{
						yield return C;
					}
				}
			}
		}

		/// <summary>
		/// Free to build on: nothing placed covers it.
		/// </summary>
		public bool Kosher()
		{
			return !Actors.Exists(A => Town.BuildingsByID.ContainsKey(A.ID));
		}

		/// <summary>
		/// The cells the actor covers when it stands here.
		/// </summary>
		IEnumerable<TownCell> Footprint(Actor A)
		{
			if (A.GetBlueprint().HasTag("TownSize"))
			{
				return GetIsoBlock(A.IsoX, A.IsoY);
			}
			return new TownCell[] { this };
		}

		/// <summary>
		/// Puts the actor here at once (shifted by its XCellOffset, YCellOffset and ZCellOffset tags) and lists it
		/// in every cell it covers. A placed thing's new place is saved.
		/// </summary>
		public override Actor AddActor(Actor A)
		{
			Vector3 Offset = new Vector3(Convert.ToInt32(A.GetBlueprint().GetTag("XCellOffset", "0")), Convert.ToInt32(A.GetBlueprint().GetTag("YCellOffset", "0")), Convert.ToInt32(A.GetBlueprint().GetTag("ZCellOffset", "0")));
			A.SetPosition(Center + Offset);
			A.WalkTo(Center + Offset);
			A.CurrentCell = this;
			A.Visible = true;
			foreach (TownCell C in Footprint(A))
			{
				if (!C.Actors.Contains(A))
				{
					C.Actors.Add(A);
				}
			}
			if (!Town.Actors.Contains(A))
			{
				Town.Actors.Add(A);
			}
			if (Town.BuildingsByID.ContainsKey(A.ID))
			{
				Town.Save();
			}
			A.FireEvent("EnteredCell");
			return A;
		}

		/// <summary>
		/// Takes the actor off the cells it covers. A destroyed actor leaves the town, and a placed thing is no
		/// longer saved; this is skipped while the town is being unloaded.
		/// </summary>
		public override void RemoveActor(Actor A)
		{
			foreach (TownCell C in Footprint(A))
			{
				C.Actors.Remove(A);
			}
			if (A.Dead && !Town.bUnloading)
			{
				Town.Actors.Remove(A);
				if (Town.BuildingsByID.Remove(A.ID))
				{
					Town.Save();
				}
			}
		}
	}
}
