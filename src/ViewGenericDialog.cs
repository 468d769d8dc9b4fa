using System;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The message box ("_Dialog", opened by ViewManager.ShowDialog over the current view): a title and a text.
	/// OK (its button, Accept, Wait or Back) goes back to OldView without leaving it, then runs AfterView.
	/// </summary>
	public class ViewGenericDialog : View
	{
		public string OldView;
		public string Text;
		public string Title;
		public Action AfterView;

		public override void CreateControls()
		{
			CreateDialog();
			this["Dialog"].AddChild("OK", new ViewGenericButton("OK", 128, 64, ViewControlAnchor.BotCenter, new Vector3(0, 30, -1), "Command-OK"));
		}

		/// <summary>The frame with the title on top and the text in the middle.</summary>
		protected void CreateDialog()
		{
			AddControl("Dialog", new ImagePanelControl("GenericDialog", ViewControlAnchor.MidCenter, new Vector3(0, 0, 0), string.Empty, 600, 400));
			this["Dialog"].AddChild("Title", new ViewLabel(string.Empty, ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -20, -1)));
			(this["Dialog"]["Title"] as ViewLabel).SetBrown();
		}

		public override void EnterView()
		{
			(this["Dialog"]["Title"] as ViewLabel).Text = Title;
			exSpriteFont Font = this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>();
			Font.text = ViewChat.ClipText(Text, Font, 520, true);
			InternalLayout();
		}

		public override void AfterEnterView()
		{
			SetNavGrid(new string[,] { { "Dialog,OK" } });
			SelectDefault("Dialog,OK");
		}

		public override void Update()
		{
			if (InputManager.GetInputDown("Accept") || InputManager.GetInputDown("Wait"))
			{
				OnCommand(CurrentlySelected == null ? "OK" : CurrentlySelected.SelectedCommand.Replace("Command-", string.Empty));
			}
		}

		/// <summary>Every command stops here while the box is up.</summary>
		public override bool OnCommand(string Command)
		{
			if (Command == "OK" || Command == "Back")
			{
				Close(true);
			}
			return true;
		}

		/// <summary>Back to OldView, which was never left; then AfterView, if bRunAfter (cleared first, so it may open another box).</summary>
		protected void Close(bool bRunAfter)
		{
			InternalLeaveView();
			Manager.CurrentView = Manager[OldView];
			Action After = AfterView;
			AfterView = null;
			if (bRunAfter && After != null)
			{
				After();
			}
		}
	}
}
