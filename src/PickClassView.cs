using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The class pick before a dungeon: a card (ViewClassTile) for each class, a locked class
	/// showing a lock and no pick command. Picking a class goes on to the equipment pick.
	/// </summary>
	class PickClassView : View
	{
		public static string SelectedClass = "Farmer";

		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));
			AddControl("Title", new ViewLabel("Choose your hero", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));

			// The cards stand in one row, centred.
			int n = ClassManager.Class.Count;
			int i = 0;
			foreach (string Class in ClassManager.Class.Keys)
			{
				AddControl("Class:" + Class, new ViewClassTile(Class, PickEquipmentView.Dungeon, ViewControlAnchor.MidCenter, new Vector3((i - (n - 1) / 2f) * 165, 0, 0)));
				i++;
			}
		}

		public override void EnterView()
		{
			// The cards show the wins in the dungeon just chosen, and the classes unlocked by now.
			Recreate();
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("PickClass:"))
			{
				SelectedClass = Command.Split(':')[1];
				Manager.SetView("PickEquipment");
				return true;
			}

			if (Command == "Back")
			{
				Manager.SetView("Worldmap");
				return true;
			}
			return false;
		}
	}
}
