using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Base of the town's full-screen lists (the shops, a building's jobs, the achievements): a dark
	/// background, a back arrow that returns to the screen WorldmapView.BackTo names, and a title.
	/// </summary>
	class TownMenuView : View
	{
		/// <summary>The background and the back arrow, then the title unless it is null.</summary>
		protected void AddFrame(string Title)
		{
			float Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));
			if (Title != null)
			{
				AddControl("Title", new ViewLabel(Title, ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));
			}
		}

		/// <summary>A vertical scrolling panel for the tiles, free to scroll far either way.</summary>
		protected ViewControl AddTilePanel(string Name, ViewControlAnchor Anchor)
		{
			ViewPanel P = AddControl(Name, new ViewPanel(ViewPanelScrolling.Vertical, Anchor)) as ViewPanel;
			P.ScrollMin = -10000;
			P.ScrollMax = 10000;
			return P;
		}

		/// <summary>Rebuilds the screen, to show what has changed, and keeps it live.</summary>
		protected void Refresh()
		{
			Recreate();
			Panel.Enable();
		}

		/// <summary>After a purchase: saves, rings the till and shows the new state.</summary>
		protected void Bought()
		{
			Rules.FlushPrefs();
			SoundManager.PlaySound("Coin");
			Refresh();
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
