using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Placing on the town map, a tap on a tile at a time; the footprint at the tapped tile shows
	/// free or blocked. From decorating: the building just put down, or one being moved (Moving),
	/// goes to each tapped tile its footprint fits; Done keeps it, Cancel takes a new one away again
	/// or puts a moved one back. From the building shop (Buying): the tapped tile becomes the site
	/// where the bought building goes up.
	/// </summary>
	class PlaceBuildingView : View
	{
		public Actor BuildingToPlace;
		public bool Moving;

		/// <summary>
		/// The building bought in the shop (its cost already checked), or null.
		/// </summary>
		public string Buying;

		private Cell Start;
		private List<GameObject> Footprint = new List<GameObject>();

		public override void CreateControls()
		{
			AddControl("Title", new ViewLabel("Tap where it goes", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));
			AddControl("DoneButton", new ViewGenericButton("Done", 240, 100, ViewControlAnchor.BotCenter, new Vector3(-150, 30, -1), "Command-Place", string.Empty, true));
			AddControl("CancelButton", new ViewGenericButton("Cancel", 240, 100, ViewControlAnchor.BotCenter, new Vector3(150, 30, -1), "Command-Cancel", string.Empty, true));
		}

		public override void EnterView()
		{
			if (BuildingToPlace != null)
			{
				Start = BuildingToPlace.CurrentCell;
			}
			// A purchase is placed by the tap itself.
			this["DoneButton"].bHidden = Buying != null;
		}

		/// <summary>
		/// Shows the cells the blueprint's footprint ("TownSize" x,y) covers at x,y, green where free and red where
		/// something is in the way; true when every cell is free.
		/// </summary>
		private bool ShowFootprint(string Blueprint, int x, int y)
		{
			ClearFootprint();
			bool bClear = true;
			string[] Size = ActorFactory.Factory.Blueprints[Blueprint].GetTag("TownSize", "0,0").Split(',');
			foreach (TownCell Cell in TownController.Instance.Map.GetCell(x, y).GetIsoBlock(Convert.ToInt32(Size[0]), Convert.ToInt32(Size[1])))
			{
				bClear &= Cell.Kosher();
				GameObject Tile = SpriteManager.Instance.CreateSprite(Cell.Kosher() ? "TownBaseAtlas1,greentile" : "TownBaseAtlas1,redtile");
				Tile.transform.position = Cell.Center + new Vector3(0, 0, -400);
				Footprint.Add(Tile);
			}
			return bClear;
		}

		private void ClearFootprint()
		{
			foreach (GameObject Tile in Footprint)
			{
				GameObject.Destroy(Tile);
			}
			Footprint.Clear();
		}

		public override void LeaveView()
		{
			ClearFootprint();
		}

		private void Blocked()
		{
			SoundManager.PlaySound("AbilityFail");
			ViewEffects.FloatingBannerText("Something's in the way.");
		}

		/// <summary>
		/// The building is lifted off its cells (so they count as free) and put down on x,y if its
		/// footprint fits there, or back where it was if not.
		/// </summary>
		private void MoveTo(int x, int y)
		{
			Cell From = BuildingToPlace.CurrentCell;
			From.RemoveActor(BuildingToPlace);
			Cell To = TownController.Instance.Map.GetCell(x, y);
			if (!ShowFootprint(BuildingToPlace.Blueprint, x, y))
			{
				Blocked();
				To = From;
			}
			To.AddActor(BuildingToPlace);
		}

		public override bool OnTap(Vector2 FingerPos)
		{
			Vector2i Tile = TownController.Instance.CheckTileHit((Vector3)FingerPos);
			if (TownController.Instance.Map.GetCell(Tile.x, Tile.y) == null)
			{
				return false;
			}

			if (Buying != null)
			{
				if (!ShowFootprint(Buying, Tile.x, Tile.y))
				{
					Blocked();
					return true;
				}
				// The site (a "Plot_" blueprint) stands until the construction time is up.
				Rules.UseResources(ViewBuildingShop.GetCost(Buying));
				string ID = TownController.Instance.BuildBuilding("Plot_" + Buying, Tile.x, Tile.y, false, false);
				Rules.SetBuildingConstructionEnd(ID, DateTime.Now + new TimeSpan(0, 0, ActorFactory.Factory.Blueprints[Buying].GetIntTag("BuildTime", 0)));
				SoundManager.PlaySound("poof");
				Buying = null;
				Manager.SetView(WorldmapView.BackTo);
				return true;
			}

			MoveTo(Tile.x, Tile.y);
			return true;
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "Place")
			{
				BuildingToPlace = null;
				Manager.SetView("Decorate");
				return true;
			}

			if (Command == "Cancel" || Command == "Back")
			{
				if (Buying != null)
				{
					Buying = null;
					Manager.SetView("BuildingShop");
					return true;
				}
				if (Moving)
				{
					MoveTo(Start.x, Start.y);
				}
				else
				{
					BuildingToPlace.Destroy();
				}
				BuildingToPlace = null;
				Manager.SetView("Decorate");
				return true;
			}
			return false;
		}
	}
}
