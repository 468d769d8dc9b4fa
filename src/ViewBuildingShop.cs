using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The building shop: a tile (BuyBuildingTile) for each building unlocked so far ("U_<name>":
	/// the Cottage of a new game, then those each finished building opens up). Buying one checks
	/// its cost and goes on to place its site on the town map.
	/// </summary>
	class ViewBuildingShop : TownMenuView
	{
		/// <summary>
		/// The price from the blueprint's GoldCost and JewelCost tags, as "Gold:N,Jewel:N".
		/// </summary>
		public static string GetCost(string Building)
		{
			ActorBlueprint Blueprint = ActorFactory.Factory.Blueprints[Building];
			List<string> Cost = new List<string>();
			if (Blueprint.HasTag("GoldCost"))
			{
				Cost.Add("Gold:" + Blueprint.GetTag("GoldCost"));
			}
			if (Blueprint.HasTag("JewelCost"))
			{
				Cost.Add("Jewel:" + Blueprint.GetTag("JewelCost"));
			}
			return string.Join(",", Cost.ToArray());
		}

		public override void CreateControls()
		{
			AddFrame("Buildings");
			ViewControl Tiles = AddTilePanel("TilePanel", ViewControlAnchor.TopCenter);

			// Three tiles to a row.
			int i = 0;
			foreach (ActorBlueprint Blueprint in ActorFactory.Factory.Blueprints.Values)
			{
				if (Blueprint.Inherits == "Building" && Rules.HasPref("U_" + Blueprint.Name))
				{
					Tiles.AddChild("Tile:" + Blueprint.Name, new BuyBuildingTile(Blueprint.Name, ViewControlAnchor.TopCenter, new Vector3(-290 + 290 * (i % 3), -110 - 310 * (i / 3), 0)));
					i++;
				}
			}
		}

		public override void EnterView()
		{
			// Unlocks and prices may have changed since the last visit.
			Recreate();
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("BuyBuilding:"))
			{
				string Building = Command.Split(':')[1];
				// Too little shows the "Insufficent Resources" dialog.
				if (Rules.CheckResources(GetCost(Building)))
				{
					PlaceBuildingView Place = (PlaceBuildingView)Manager["PlaceBuilding"];
					Place.Buying = Building;
					Place.BuildingToPlace = null;
					Place.Moving = false;
					Manager.SetView("PlaceBuilding");
				}
				return true;
			}

			return base.OnCommand(Command);
		}
	}
}
