using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The class ability shop: for each unlocked class, a tile (BuyAbilityTileControl) for each of
	/// its unlocked abilities with no parent, listing the upgrades of that ability under it.
	/// Buying pays the ability's cost and keeps it (ClassManager.SetAbility).
	/// </summary>
	class ViewAbilityShop : View
	{
		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));
			AddControl("Title", new ViewLabel("Skills", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));
			AddControl("TilePanel", new ViewPanel(ViewPanelScrolling.Vertical, ViewControlAnchor.TopLeft));
			(this["TilePanel"] as ViewPanel).ScrollMin = -10000;
			(this["TilePanel"] as ViewPanel).ScrollMax = 10000;

			// The tiles stack downwards, each class under a heading.
			float y = -100;
			foreach (ClassInfo Class in ClassManager.Class.Values)
			{
				if (!ClassManager.IsClassUnlocked(Class.ID))
				{
					continue;
				}
				this["TilePanel"].AddChild("Heading:" + Class.ID, new ViewLabel(Class.DisplayName, ViewLabelSize.Medium, ViewControlAnchor.TopLeft, new Vector3(120, y, -1)));
				y -= 60;
				foreach (string ID in Class.AbilityIDs)
				{
					AbilityInfo Ability = Class.Abilities[ID];
					if (!string.IsNullOrEmpty(Ability.Parent) || !ClassManager.IsAbilityUnlocked(ID))
					{
						continue;
					}
					ViewControl Tile = this["TilePanel"].AddChild("Ability:" + ID, new BuyAbilityTileControl(Class.ID, ID, ViewControlAnchor.TopLeft, new Vector3(120, y, 0)));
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
					Rules.FlushPrefs();
					SoundManager.PlaySound("Coin");
					// The bought ability now shows as owned.
					Recreate();
					Panel.Enable();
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
