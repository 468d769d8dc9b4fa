using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The achievements: a row (AchivementControl) for each, ticked once won, listing its rewards
	/// while not yet won.
	/// </summary>
	class ViewAchivements : TownMenuView
	{
		public override void CreateControls()
		{
			AddFrame("Achievements");
			ViewControl Tiles = AddTilePanel("RowPanel", ViewControlAnchor.TopLeft);

			float y = -100;
			foreach (AchivementInfo Info in AchivementManager.Achivements)
			{
				ViewControl Row = Tiles.AddChild("Achivement:" + Info.ID, new AchivementControl(Info, ViewControlAnchor.TopLeft, new Vector3(120, y, 0)));
				y -= Row.Height + 10;
			}
		}

		public override void EnterView()
		{
			// Rows won since the last visit are ticked.
			Recreate();
		}
	}
}
