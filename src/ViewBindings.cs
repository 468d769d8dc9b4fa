using System;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The key bindings screen ("Bindings"): a scrolling list with a row per input, each with buttons for its
	/// primary and secondary key. Pressing a key button (or Accept on a row, for the primary key) waits for the
	/// next key pressed, which becomes the binding; the binding kit keeps it in the prefs. Back returns to the
	/// options screen.
	/// </summary>
	class ViewBindings : View
	{
		const float RowHeight = 60f;
		const float TopSpace = 140f;

		float Scale = 1f;
		int Remapping = -1;

		public override void CreateControls()
		{
			// A row for each input the game defines.
			InputManager.Init();
			Scale = Rules.IsSmallFormFactor() ? 1.5f : 1f;

			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight",
							ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", Scale));

			float desiredheight = Manager.Camera.GetComponent<Camera>().orthographicSize * 2;
			float desiredwidth = desiredheight * Screen.width / Screen.height;
			float Visible = desiredheight - TopSpace;

			AddControl("List", new ViewPanel(ViewPanelScrolling.Vertical, ViewControlAnchor.TopLeft));
			(this["List"] as ViewPanel).ScrollSnapY = 1f;
			this["List"].Position = new Vector3(0, 0, 0);
			this["List"].Offset = new Vector3(0, 0, 0);
			this["List"].Width = desiredwidth;
			this["List"].Height = 3000;
			(this["List"] as ViewPanel).ScrollMin = 0f;
			(this["List"] as ViewPanel).ScrollMax = Math.Max(0f, cInput.length * RowHeight * Scale - Visible);

			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDarker", 0f, 1f));

			AddControl("Title", new ViewLabel("Controls", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -20, 0)));
			AddControl("Prompt", new ViewLabel(string.Empty, ViewLabelSize.Small, ViewControlAnchor.TopCenter, new Vector3(0, -80, 0)));

			// A row's name ends at 180 and its two key buttons take 210 to 210 + 450 * Scale.
			float Left = (desiredwidth - (210 + 450 * Scale)) / 2;
			// A column: the first index is the row.
			string[,] Grid = new string[cInput.length + 1, 1];
			Grid[0, 0] = "BackButton";
			for (int i = 0; i < cInput.length; i++)
			{
				this["List"].AddChild("Row" + i, new InputRemapControl(i, new Vector3(Left, -(TopSpace + i * RowHeight * Scale), 0), Scale));
				Grid[i + 1, 0] = "List,Row" + i;
			}
			SetNavGrid(Grid);
		}

		public override void AfterEnterView()
		{
			SelectDefault("List,Row0");
		}

		public override void LeaveView()
		{
			Remapping = -1;
			cInput.scanning = false;
			(this["Prompt"] as ViewLabel).Text = string.Empty;
		}

		public override void Update()
		{
			if (Remapping >= 0)
			{
				// The kit has taken the next key: the row is rebuilt to show it.
				if (!cInput.scanning)
				{
					ViewControl Row = this["List"]["Row" + Remapping];
					Row.Recreate();
					Row.Enable();
					InternalLayout(false);
					(this["Prompt"] as ViewLabel).Text = string.Empty;
					Remapping = -1;
				}
				return;
			}

			if (InputManager.GetInputDown("Accept") || InputManager.GetInputDown("Wait"))
			{
				if (CurrentlySelected != null && CurrentlySelected.SelectedCommand != null)
				{
					OnCommand(CurrentlySelected.SelectedCommand.Replace("Command-", string.Empty));
				}
			}
		}

		/// <summary>
		/// "Remap:<column>:<input>" waits for the key of that column (1 primary, 2 secondary); "Remap:<input>" is
		/// the primary key.
		/// </summary>
		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("Remap:"))
			{
				string[] Args = Command.Split(':');
				int Column = Args.Length > 2 ? Convert.ToInt32(Args[1]) : 1;
				Remapping = Convert.ToInt32(Args[Args.Length - 1]);
				string Name = cInput.GetText(Remapping, 0);
				cInput.ChangeKey(Name, Column);
				(this["Prompt"] as ViewLabel).Text = "Press a key for " + ViewBindingButton.MapReadable(Name);
				return true;
			}
			if (Command == "Back")
			{
				Manager.SetView("System");
				return true;
			}
			return false;
		}

		public override void OnWheel(float Amount)
		{
			(this["List"] as ViewPanel).Scroll(0, -Amount * 6f, false);
		}

		/// <summary>
		/// Keeps the selected row on screen, as the options screen does.
		/// </summary>
		public override void AfterUINavigate()
		{
			if (CurrentlySelected != null && CurrentlySelected.Parent == this["List"])
			{
				if (CurrentlySelected.Position.y < -384)
				{
					(this["List"] as ViewPanel).Scroll(0, -CurrentlySelected.Position.y - 200, false);
				}
				if (CurrentlySelected.Position.y > 300)
				{
					(this["List"] as ViewPanel).Scroll(0, -CurrentlySelected.Position.y + 200, false);
				}
			}
		}
	}
}
