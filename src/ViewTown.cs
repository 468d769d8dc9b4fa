using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The town's own screen over the town map: the resources bar and a button for each town screen. A tap on the
	/// town that no button takes goes to the town map.
	/// </summary>
	class ViewTown : View
	{
		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Gold", new ViewResource("Gold", ViewControlAnchor.TopLeft, new Vector3(20, -20, 0), -999, Scale));
			AddControl("Jewel", new ViewResource("Jewel", ViewControlAnchor.TopLeft, new Vector3(20 + 200 * Scale, -20, 0), -999, Scale));

			AddControl("Options", new ViewGenericButton("Options", (int)(200 * Scale), (int)(80 * Scale), ViewControlAnchor.TopRight,
				new Vector3(-10, -10, 0), "Command-Options", string.Empty));
			AddControl("Achivements", new ViewGenericButton("Achievements", (int)(200 * Scale), 70, ViewControlAnchor.TopRight,
				new Vector3(-10, -20 - 80 * Scale, 0), "Command-Achivements", string.Empty));

			SetNavGrid(new string[,] { { "Options" } });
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
			if (Command == "Achivements")
			{
				Manager.SetView(Command);
				return true;
			}
			return false;
		}

		public override bool OnTap(Vector2 FingerPos)
		{
			return TownController.Instance.TapTown(FingerPos);
		}
	}
}
