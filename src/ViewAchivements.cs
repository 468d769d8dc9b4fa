using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The achievements: a row (AchivementControl) for each, ticked once won, listing its rewards
	/// while not yet won.
	/// </summary>
	class ViewAchivements : View
	{
		public override void CreateControls()
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));
			AddControl("Title", new ViewLabel("Achievements", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));
			AddControl("RowPanel", new ViewPanel(ViewPanelScrolling.Vertical, ViewControlAnchor.TopLeft));
			(this["RowPanel"] as ViewPanel).ScrollMin = -10000;
			(this["RowPanel"] as ViewPanel).ScrollMax = 10000;

			float y = -100;
			foreach (AchivementInfo Info in AchivementManager.Achivements)
			{
				ViewControl Row = this["RowPanel"].AddChild("Achivement:" + Info.ID, new AchivementControl(Info, ViewControlAnchor.TopLeft, new Vector3(120, y, 0)));
				y -= Row.Height + 10;
			}
		}

		public override void EnterView()
		{
			// Rows won since the last visit are ticked.
			Recreate();
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "Back")
			{
				Manager.SetView(WorldmapView.BackTo);
				return true;
			}
			return false;
		}
	}
}
