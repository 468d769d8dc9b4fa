/*
 * Asks a yes/no question over the current view: the static Show fills the shared "_DialogYesNo"
 * instance and records which view to return to. Yes closes it and runs the action; No or Back
 * closes it without running it.
 */
using System;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The yes/no question ("_DialogYesNo") over the current view: Yes goes back and runs the action, No (or Back)
	/// only goes back.
	/// </summary>
	public class ViewGenericYesNo : ViewGenericDialog
	{
		public static void Show(string _Title, string _Description, Action _OnYes)
		{
			ViewGenericYesNo Dialog = (ViewGenericYesNo)ViewManager.Manager["_DialogYesNo"];
			Dialog.Title = _Title;
			Dialog.Text = _Description;
			// The yes action rides in AfterView, which Close runs only when passed true and clears
			// either way.
			Dialog.AfterView = _OnYes;
			Dialog.OldView = ViewManager.Manager.CurrentView.ViewID;
			ViewManager.Manager.ShowPopup("_DialogYesNo");
		}

		public override void CreateControls()
		{
			CreateDialog();
			this["Dialog"].AddChild("Yes", new ViewGenericButton("Yes", 128, 64, ViewControlAnchor.BotCenter, new Vector3(-100, 30, -1), "Command-Yes"));
			this["Dialog"].AddChild("No", new ViewGenericButton("No", 128, 64, ViewControlAnchor.BotCenter, new Vector3(100, 30, -1), "Command-No"));
		}

		public override void AfterEnterView()
		{
			SetNavGrid(new string[,] { { "Dialog,Yes", "Dialog,No" } });
			// No is preselected, so Accept without moving declines.
			SelectDefault("Dialog,No");
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "Yes")
			{
				Close(true);
			}
			if (Command == "No" || Command == "Back")
			{
				Close(false);
			}
			return true;
		}
	}
}
