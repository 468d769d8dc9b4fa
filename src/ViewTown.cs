using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The town's own screen over the town map: the resources bar and a button for each town screen. A tap on the
	/// town that no button takes goes to the town map.
	/// </summary>
	class ViewTown : View
	{
		/// <summary>The resources bar: gold and jewels, then what the town's jobs make.</summary>
		static readonly string[] ResourceBar = { "Gold", "Jewel", "Lumber", "Planks", "Ore", "Ingot" };

		/// <summary>The town's screens: view ID and caption; the button's command is the view ID.</summary>
		static readonly string[,] Screens =
		{
			{ "Worldmap", "World Map" }, { "Decorate", "Decorate" }, { "BuildingShop", "Buildings" }, { "AbilityShop", "Skills" },
			{ "ConsumableShop", "Potions" }, { "HeroUpgrades", "Upgrades" }, { "Achivements", "Achievements" }
		};

		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			for (int i = 0; i < ResourceBar.Length; i++)
			{
				AddControl(ResourceBar[i], new ViewResource(ResourceBar[i], ViewControlAnchor.TopLeft, new Vector3(20 + 160 * Scale * (i % 3), -20 - 60 * Scale * (i / 3), 0), -999, Scale));
			}

			AddControl("Options", new ViewGenericButton("Options", (int)(200 * Scale), (int)(80 * Scale), ViewControlAnchor.TopRight,
				new Vector3(-10, -10, 0), "Command-Options", string.Empty));

			string[,] Grid = new string[Screens.GetLength(0) + 1, 1];
			Grid[0, 0] = "Options";
			for (int i = 0; i < Screens.GetLength(0); i++)
			{
				AddControl(Screens[i, 0], new ViewGenericButton(Screens[i, 1], (int)(200 * Scale), 70, ViewControlAnchor.TopRight,
					new Vector3(-10, -20 - 80 * Scale - 80 * i, 0), "Command-" + Screens[i, 0], string.Empty));
				Grid[i + 1, 0] = Screens[i, 0];
			}
			SetNavGrid(Grid);
		}

		public override void AfterEnterView()
		{
			SelectDefault("Options");
		}

		public override void Update()
		{
			if ((InputManager.GetInputDown("Accept") || InputManager.GetInputDown("Wait")) && CurrentlySelected != null && CurrentlySelected.SelectedCommand != null)
			{
				OnCommand(CurrentlySelected.SelectedCommand.Replace("Command-", string.Empty));
			}
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "Options")
			{
				ViewSystem.Mode = "Town";
				Manager.SetView("System");
				return true;
			}
			for (int i = 0; i < Screens.GetLength(0); i++)
			{
				if (Command == Screens[i, 0])
				{
					Manager.SetView(Command);
					return true;
				}
			}
			return false;
		}

		public override bool OnTap(Vector2 FingerPos)
		{
			return TownController.Instance.TapTown(FingerPos);
		}
	}
}
