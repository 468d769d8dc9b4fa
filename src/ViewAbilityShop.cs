using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The class ability shop: for each unlocked class, a tile (BuyAbilityTileControl) for each of
	/// its unlocked abilities with no parent, listing the upgrades of that ability under it.
	/// Buying pays the ability's cost and keeps it (ClassManager.SetAbility).
	/// </summary>
	class ViewAbilityShop : TownMenuView
	{
		public override void CreateControls()
		{
			AddFrame("Skills");
			ViewControl Tiles = AddTilePanel("TilePanel", ViewControlAnchor.TopLeft);

			// The tiles stack downwards, each class under a heading.
			float y = -100;
			foreach (ClassInfo Class in ClassManager.Class.Values)
			{
				if (!ClassManager.IsClassUnlocked(Class.ID))
				{
					continue;
				}
				Tiles.AddChild("Heading:" + Class.ID, new ViewLabel(Class.DisplayName, ViewLabelSize.Medium, ViewControlAnchor.TopLeft, new Vector3(120, y, -1)));
				y -= 60;
				foreach (string ID in Class.AbilityIDs)
				{
					AbilityInfo Ability = Class.Abilities[ID];
					if (!string.IsNullOrEmpty(Ability.Parent) || !ClassManager.IsAbilityUnlocked(ID))
					{
						continue;
					}
					ViewControl Tile = Tiles.AddChild("Ability:" + ID, new BuyAbilityTileControl(Class.ID, ID, ViewControlAnchor.TopLeft, new Vector3(120, y, 0)));
					y -= Tile.Height + 20;
				}
			}
		}

		public override void EnterView()
		{
			Recreate();
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("BuyAbilityClicked:"))
			{
				string ID = Command.Split(':')[1];
				string Cost = ClassManager.AbilityByID[ID].Cost ?? string.Empty;
				// Too little shows the "Insufficent Resources" dialog.
				if (Rules.CheckResources(Cost))
				{
					Rules.UseResources(Cost);
					ClassManager.SetAbility(ID);
					// The bought ability now shows as owned.
					Bought();
				}
				return true;
			}

			return base.OnCommand(Command);
		}
	}
}
