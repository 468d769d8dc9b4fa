/*
 * Debug menu for the town. CreateControls lays out a dark background and twelve buttons in a grid
 * of three columns at x -350, 0 and 350 and four rows at y -140, 0, 140 and 280, each button
 * carrying a command string. OnCommand compares the incoming name with each debug action in turn.
 * The actions change saved prefs, resources, items, buildings or unlock state through Rules,
 * ClassManager and TownController, and many confirm with a dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	class ViewTownDebug : View
	{
		public Actor Building;

		public ViewTownDebug ()
		{
		}

		public override void CreateControls()
		{
			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			// Control keys are lookup names only and can differ from the label and the command:
			// here the key Flee holds the Add Resources button.
			AddControl("Flee", new ViewGenericButton("Add Resources", 300, 100, ViewControlAnchor.MidCenter, new Vector3(0, 0, 0), "Command-Add Resources", String.Empty, true));
			AddControl("Back", new ViewGenericButton("Return to Game", 300, 100, ViewControlAnchor.MidCenter, new Vector3(0, -140, 0), "Command-Back", String.Empty, true));
			AddControl("Regenerate Level", new ViewGenericButton("Zero Resources", 300, 100, ViewControlAnchor.MidCenter, new Vector3(0, 140, 0), "Command-Zero Resources", String.Empty, true));
			AddControl("Console", new ViewGenericButton("Debug", 300, 100, ViewControlAnchor.MidCenter, new Vector3(0, 280, 0), "Command-Debug", String.Empty, true));

			AddControl("Class Unlock", new ViewGenericButton("Class Unlock", 300, 100, ViewControlAnchor.MidCenter, new Vector3(-350, 0, 0), "Command-Class Unlock", String.Empty, true));
			AddControl("Dungeon Unlock", new ViewGenericButton("Dungeon Unlock", 300, 100, ViewControlAnchor.MidCenter, new Vector3(-350, 280, 0), "Command-Dungeon Unlock", String.Empty, true));
			AddControl("Add Items", new ViewGenericButton("Add Items", 300, 100, ViewControlAnchor.MidCenter, new Vector3(-350, 140, 0), "Command-Add Items", String.Empty, true));
			AddControl("Advance Node", new ViewGenericButton("Advance Node", 300, 100, ViewControlAnchor.MidCenter, new Vector3(-350, -140, 0), "Command-Advance Node", String.Empty, true));
			AddControl("Build All", new ViewGenericButton("Build All", 300, 100, ViewControlAnchor.MidCenter, new Vector3(350, -140, 0), "Command-BuildAll", String.Empty, true));
			AddControl("Item Reset", new ViewGenericButton("Item Reset", 300, 100, ViewControlAnchor.MidCenter, new Vector3(350, 280, 0), "Command-ItemReset", String.Empty, true));
			AddControl("Skill Reset", new ViewGenericButton("Skill Reset", 300, 100, ViewControlAnchor.MidCenter, new Vector3(350, 0, 0), "Command-UnlockReset", String.Empty, true));
			AddControl("Win All Normal", new ViewGenericButton("Win All Normal", 300, 100, ViewControlAnchor.MidCenter, new Vector3(350, 140, 0), "Command-WinAllNormal", String.Empty, true));
		}
		/// <summary>
		/// Returns true only from branches that return explicitly. BuildAll, ItemReset,
		/// UnlockReset, Advance Node, Add Items and Class Unlock fall through the later checks and
		/// end with false.
		/// </summary>
		public override bool OnCommand (string Command)
		{
			if (Command == "BuildAll")
			{
				// Buildings with a PlotSlot part are gathered first so that they are destroyed
				// after, not during, enumeration of the map's dictionary.
				var rebuild = new List<Actor>();
				foreach (var actor in TownController.Instance.Map.BuildingsByID.Values)
				{
					if (actor.HasPart("PlotSlot"))
						rebuild.Add(actor);
				}
				foreach (var old in rebuild)
				{
					var slot = old.GetPart<Parts.PlotSlot>();
					// The position and the slot's Building are read before Destroy. A new building
					// of that type is then placed in the same cell, its construction end is set to
					// now with a zero TimeSpan, and it is finished at once.
					int x = old.CurrentCell.x;
					int y = old.CurrentCell.y;
					var building = slot.Building;
					old.Destroy();
					var newone = TownController.Instance.BuildBuilding(building, x, y, false, false);
					Rules.SetBuildingConstructionEnd(newone, DateTime.Now + new TimeSpan(0, 0, 0));
					Rules.FinishBuildingConstruction(newone, true);
				}
			}
			if (Command == "ItemReset")
			{
				// Clearing the saved inventory string and then flushing writes the empty inventory
				// to prefs immediately.
				Rules.SetPrefString("ItemInventory", String.Empty);
				Rules.FlushPrefs();
			}
			if (Command == "UnlockReset")
			{
				// Only abilities tied to a non-empty Dungeon are unset; all others keep their
				// state.
				foreach (var ability in ClassManager.AbilityByID.Values)
				{
					if (!String.IsNullOrEmpty(ability.Dungeon))
						ClassManager.UnsetAbility(ability.ID);
				}
			}
			if (Command == "WinAllNormal")
			{
				Rules.SetPrefInt("Ick1", 1);
				Rules.SetPrefInt("Goat1", 1);
				// Marks the nine Easy dungeons, three each of Woods, Swamp and Hills, as won for
				// every class. Dungeon Unlock below does the same for Farmer only.
				foreach (var cla in ClassManager.Class.Keys)
				{
					Rules.SetWonDungeon("Woods1_Easy", cla);
					Rules.SetWonDungeon("Woods2_Easy", cla);
					Rules.SetWonDungeon("Woods3_Easy", cla);
					Rules.SetWonDungeon("Swamp1_Easy", cla);
					Rules.SetWonDungeon("Swamp2_Easy", cla);
					Rules.SetWonDungeon("Swamp3_Easy", cla);
					Rules.SetWonDungeon("Hills1_Easy", cla);
					Rules.SetWonDungeon("Hills2_Easy", cla);
					Rules.SetWonDungeon("Hills3_Easy", cla);
				}
				TownController.Instance.NextTutorialStage(9999);
				ViewManager.Manager.ShowDialog("Won everything on easy!", "Debug Command");
				return true;
			}
			if (Command == "Dungeon Unlock")
			{
				Rules.SetPrefInt("Ick1", 1);
				Rules.SetPrefInt("Goat1", 1);
				Rules.SetWonDungeon("Woods1_Easy", "Farmer");
				Rules.SetWonDungeon("Woods2_Easy", "Farmer");
				Rules.SetWonDungeon("Woods3_Easy", "Farmer");
				Rules.SetWonDungeon("Swamp1_Easy", "Farmer");
				Rules.SetWonDungeon("Swamp2_Easy", "Farmer");
				Rules.SetWonDungeon("Swamp3_Easy", "Farmer");
				Rules.SetWonDungeon("Hills1_Easy", "Farmer");
				Rules.SetWonDungeon("Hills2_Easy", "Farmer");
				Rules.SetWonDungeon("Hills3_Easy", "Farmer");
				TownController.Instance.NextTutorialStage(9999);
				ViewManager.Manager.ShowDialog("Unlocked dungeons!", "Debug Command");
				return true;
			}
			if (Command == "Debug")
			{
				DebugConsole.IsOpen = !DebugConsole.IsOpen;
				return true;
			}
			if (Command == "Zero Resources")
			{
				// Every resource listed in Rules.Resources is set to 0, not just Gold and Jewel.
				foreach (string res in Rules.Resources)
				{
					Rules.SetResource(res, 0);
				}
				ViewManager.Manager.ShowDialog("Resources Zeroed!", "Debug Command");
				return true;
			}
			if (Command == "Advance Node")
			{
				Rules.AdvanceSoonestNode();
				// Builds a count line, then one line per node via ToString; for example, two nodes
				// give a header ending in Total Nodes:2 followed by two node lines.
				string result = "Soonest Resource Node Advanced!\nTotal Nodes:" + Rules.GetResourceNodes().Count;
				foreach (var node in Rules.GetResourceNodes())
				{
					result += "\n" + node.ToString();
				}
				ViewManager.Manager.ShowDialog(result, "Debug Command");
			}
			if (Command == "Add Items")
			{
				// Adds one fixed accessory, plus every entry of the nine armor, weapon and
				// accessory loot tables with one call per entry.
				Rules.AddItem("Accessory_Useless");
				foreach (var item in AdventureController.ArmorLootTable1)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.ArmorLootTable2)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.ArmorLootTable3)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.WeaponLootTable1)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.WeaponLootTable2)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.WeaponLootTable3)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.AccessoryLootTable1)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.AccessoryLootTable2)
				{
					Rules.AddItem(item);
				}
				foreach (var item in AdventureController.AccessoryLootTable3)
				{
					Rules.AddItem(item);
				}

				ViewManager.Manager.ShowDialog("Added a bunch of items!", "Debug Command");
			}
			if (Command == "Class Unlock")
			{
				foreach (var cl in ClassManager.Class.Keys)
				{
					// Each class is unlocked by a pref named U_Class_ plus its ID, set to 1.
					Rules.SetPrefInt("U_Class_"+ClassManager.Class[cl].ID, 1);
					foreach (var abilityId in ClassManager.Class[cl].Abilities.Keys)
					{
						// Only root abilities, those whose AbilityByID entry has an empty Parent,
						// are unlocked, using the ability's ID as the pref name. Every class
						// ability key must also exist in AbilityByID.
						if (String.IsNullOrEmpty(ClassManager.AbilityByID[abilityId].Parent))
							Rules.SetPrefInt(ClassManager.Class[cl].Abilities[abilityId].ID, 1);
					}
				}
				ViewManager.Manager.ShowDialog("All Classes and Powers unlocked!", "Debug Command");
			}
			if (Command == "Add Resources")
			{
				Rules.AddResource("Gold", 100000);
				Rules.AddResource("Jewel", 10000);
				ViewManager.Manager.ShowDialog("Added a bunch of resource!", "Debug Command");
				return true;
			}
			if (Command == "Back")
			{
				Manager.SetView("Town");
				return true;
			}
			if (Command == "Quit")
			{
				// None of this view's buttons sends Quit.
				SteamManager.Quit();
				return true;
			}
			return false;
		}
}
}
