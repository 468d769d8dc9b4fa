using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The consumables shop: a tile (BuyConsumableTileControl) for each item with a StorePrice, a
	/// price in gold that the hero upgrades can bring down. A bought item is counted in the
	/// consumable inventory and can be taken along from the equipment pick.
	/// </summary>
	class ViewConsumableShop : TownMenuView
	{
		public override void CreateControls()
		{
			AddFrame("Potions and Scrolls");
			ViewControl Tiles = AddTilePanel("TilePanel", ViewControlAnchor.TopCenter);

			// Three tiles to a row.
			int i = 0;
			foreach (ActorBlueprint Blueprint in ActorFactory.Factory.Blueprints.Values)
			{
				if (Blueprint.HasTag("StorePrice"))
				{
					Tiles.AddChild("Tile:" + Blueprint.Name, new BuyConsumableTileControl(Blueprint.Name, ViewControlAnchor.TopCenter, new Vector3(-290 + 290 * (i % 3), -110 - 310 * (i / 3), 0)));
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

			return base.OnCommand(Command);
		}
	}
}
