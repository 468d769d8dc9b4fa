using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The equipment pick before a dungeon: a wheel (ItemWheelControl) of the owned items for each
	/// slot and the picked class. Start sets out for the dungeon with what the wheels show.
	/// </summary>
	class PickEquipmentView : View
	{
		/// <summary>
		/// The full dungeon ID, e.g. "Woods1_Easy".
		/// </summary>
		public static string Dungeon;

		// The wheels keep these up to date with their selected cards.
		public static string Weapon;
		public static string Armor;
		public static string Accessory;
		public static string Consumable;

		private static readonly string[] Slots = { "Weapon", "Armor", "Accessory", "Consumable" };

		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));
			AddControl("StartButton", new ViewGenericButton("Start!", 240, 100, ViewControlAnchor.BotCenter, new Vector3(0, 30, -1), "Command-Start", string.Empty, true));
			AddControl("ClassPanel", new ViewPanel());

			// A wheel with no items leaves its slot empty.
			Weapon = null;
			Armor = null;
			Accessory = null;
			Consumable = null;

			// Rows: the back button, the wheels' selected cards (each wheel writes its own cell of
			// row 1 as it turns), the start button.
			string[,] Grid = new string[3, Slots.Length];
			SetNavGrid(Grid);
			for (int i = 0; i < Slots.Length; i++)
			{
				Grid[0, i] = "BackButton";
				Grid[2, i] = "StartButton";

				ItemWheelControl Wheel = (ItemWheelControl)this["ClassPanel"].AddChild(Slots[i], new ItemWheelControl(ViewControlAnchor.MidCenter, new Vector3(-375 + 250 * i, 40, 0), i, 0.75f));
				Wheel.SetFilters(Slots[i], PickClassView.SelectedClass);
				Wheel.UpdateGrid();
			}
		}

		public override void EnterView()
		{
			// New wheels for the class just picked.
			Recreate();
		}

		public override void OnSwipe(string Command, FingerGestures.SwipeDirection direction, float velocity)
		{
			foreach (string Slot in Slots)
			{
				(this["ClassPanel"][Slot] as ItemWheelControl).OnSwipe(Command, direction, velocity);
			}
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "Start")
			{
				// As the results screen's Try Again sets out: the dungeon from its first level.
				AdventureController._CurrentDungeon = Dungeon;
				AdventureController._CurrentLevel = 1;
				// The consumable wheel's card for "nothing" takes nothing along.
				if (Consumable == "NothingItem")
				{
					Consumable = null;
				}

				TownController.Instance.bStarted = false;
				TownController.Instance.Unload();
				Application.LoadLevel("Adventure");
				return true;
			}

			if (Command == "Back")
			{
				Manager.SetView("PickClass");
				return true;
			}
			return false;
		}
	}
}
