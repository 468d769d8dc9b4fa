using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The tutorial box ("_Tutorial") over the current view, showing QuestManager.TutorialText. It is not switched
	/// to: ViewManager updates it while the text is set, and the first update shows it.
	/// </summary>
	public class ViewTutorial : View
	{
		string Shown;

		public override void CreateControls()
		{
			AddControl("Box", new BorderControl(AssetManager.NewBorder("Prefabs/GenericDialog"), ViewControlAnchor.TopCenter, new Vector3(0, -20, 0), string.Empty, 600, 120));
			this["Box"].AddChild("Text", new ViewLabel(string.Empty, ViewLabelSize.Small, ViewControlAnchor.MidCenter, new Vector3(0, 0, -1), 560));
		}

		public override void Update()
		{
			if (Shown == QuestManager.TutorialText && Panel.bEnabled)
			{
				return;
			}
			Shown = QuestManager.TutorialText;
			(this["Box"]["Text"] as ViewLabel).Text = Shown;
			Panel.Enable();
			InternalLayout();
		}
	}
}
