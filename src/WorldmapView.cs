using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The world map: a marker (DungeonControl) for each dungeon of the dungeon data that has a
	/// place on the map, and one for each scripted level. An unlocked marker leads on to the class
	/// pick for that dungeon at the difficulty set in the options.
	/// </summary>
	class WorldmapView : View
	{
		/// <summary>
		/// The view the town's screens go back to.
		/// </summary>
		public static string BackTo = "Town";

		// The map's places in unlock order: each place opens once the one before it has been won.
		private static readonly string[] Places = { "Woods1", "Woods2", "Woods3", "Hills1", "Hills2", "Hills3", "Swamp1", "Swamp2", "Swamp3", "Ice1" };
		private static readonly Vector3[] Spots =
		{
			new Vector3(-380, -250, 0), new Vector3(-250, -170, 0), new Vector3(-330, -50, 0),
			new Vector3(-120, -240, 0), new Vector3(20, -160, 0), new Vector3(-60, -20, 0),
			new Vector3(160, -260, 0), new Vector3(300, -160, 0), new Vector3(200, -30, 0),
			new Vector3(120, 170, 0)
		};

		// The scripted levels (the tutorials, the council's moot): always open, whatever is won.
		private static readonly string[] Scripted = { "Tutorial2", "Tutorial3", "CouncilMoot" };
		private static readonly Vector3[] ScriptedSpots = { new Vector3(-380, 120, 0), new Vector3(-250, 200, 0), new Vector3(-100, 260, 0) };

		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("MapAtlas1,map_bg", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));

			List<string> Shown = new List<string>();
			string Previous = null;
			for (int i = 0; i < Places.Length; i++)
			{
				// Only places the dungeon data holds get a marker.
				if (!DungeonFactory.Factory.Dungeons.ContainsKey(Places[i] + "_Easy"))
				{
					continue;
				}
				AddControl(Places[i], new DungeonControl(Places[i], Previous, Spots[i], false, 0));
				Shown.Add(Places[i]);
				Previous = Places[i];
			}
			for (int i = 0; i < Scripted.Length; i++)
			{
				AddControl(Scripted[i], new DungeonControl(Scripted[i], null, ScriptedSpots[i], true, 0));
				Shown.Add(Scripted[i]);
			}

			// One row: East and West step from marker to marker.
			string[,] Grid = new string[1, Shown.Count];
			for (int i = 0; i < Shown.Count; i++)
			{
				Grid[0, i] = Shown[i];
			}
			SetNavGrid(Grid);
		}

		public override void AfterEnterView()
		{
			SelectDefault(Places[0]);
		}

		public override void Update()
		{
			// Accept sends the selected marker's command: its dungeon, or its unopened mega chest.
			if (InputManager.GetInputDown("Accept") && CurrentlySelected != null && CurrentlySelected.SelectedCommand != null)
			{
				Manager.FireCommand(CurrentlySelected.SelectedCommand);
			}
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("SelectDungeon:"))
			{
				string Dungeon = Command.Split(':')[1];
				if (!(this[Dungeon] as DungeonControl).Unlocked)
				{
					SoundManager.PlaySound("AbilityFail");
					return true;
				}
				// A scripted level has only its easy form.
				PickEquipmentView.Dungeon = Dungeon + "_" + Rules.GetDifficulty();
				if (!DungeonFactory.Factory.Dungeons.ContainsKey(PickEquipmentView.Dungeon))
				{
					PickEquipmentView.Dungeon = Dungeon + "_Easy";
				}
				Manager.SetView("PickClass");
				return true;
			}

			if (Command == "Quests")
			{
				// The quests that point at a dungeon, as their markers' missives show them.
				string Text = string.Empty;
				foreach (string Quest in QuestManager.ActiveQuests)
				{
					if (QuestFactory.Factory.Quests.ContainsKey(Quest) && !string.IsNullOrEmpty(QuestFactory.Factory.Quests[Quest].Dungeon))
					{
						Text += QuestFactory.Factory.Quests[Quest].Text + "\n";
					}
				}
				Manager.ShowDialog(Text, "Quests");
				return true;
			}

			if (Command == "Back")
			{
				Manager.SetView(BackTo);
				return true;
			}

			// "MegaChest<id>" is its marker's own.
			return false;
		}
	}
}
