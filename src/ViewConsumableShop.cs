using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The consumables shop: a tile (BuyConsumableTileControl) for each item with a StorePrice, a
	/// price in gold that the hero upgrades can bring down. A bought item is counted in the
	/// consumable inventory and can be taken along from the equipment pick.
	/// </summary>
	class ViewConsumableShop : View
	{
		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));
			AddControl("Title", new ViewLabel("Potions and Scrolls", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));
			AddControl("TilePanel", new ViewPanel(ViewPanelScrolling.Vertical, ViewControlAnchor.TopCenter));
			(this["TilePanel"] as ViewPanel).ScrollMin = -10000;
			(this["TilePanel"] as ViewPanel).ScrollMax = 10000;

			// Three tiles to a row.
			int i = 0;
			foreach (ActorBlueprint Blueprint in ActorFactory.Factory.Blueprints.Values)
			{
				if (Blueprint.HasTag("StorePrice"))
				{
					this["TilePanel"].AddChild("Tile:" + Blueprint.Name, new BuyConsumableTileControl(Blueprint.Name, ViewControlAnchor.TopCenter, new Vector3(-290 + 290 * (i % 3), -110 - 310 * (i / 3), 0)));
					i++;
				}
			}
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("BuyConsumable:"))
			{
				string Item = Command.Split(':')[1];
				string Cost = "Gold:" + ActorFactory.Factory.Blueprints[Item].GetTag("StorePrice");
				// An item's gold price is discounted (Rules.AdjustGoldCost); too little shows the
				// "Insufficent Resources" dialog.
				if (Rules.CheckResources(Cost, false, true))
				{
					Rules.UseResources(Cost, true);
					Rules.AddConsumable(Item, 1);
					Rules.AddItem(Item);
					SoundManager.PlaySound("Coin");
					ViewEffects.FloatingBannerText("Bought " + ActorFactory.Factory.Blueprints[Item].GetTag("DisplayName", Item) + "!");
				}
				return true;
			}

			if (Command == "Back")
			{
				Manager.SetView(WorldmapView.BackTo);
				return true;
			}
			return false;
		}
	}
}
