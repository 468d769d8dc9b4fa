using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The box that announces a new decoration ("_Decorate", opened by ViewManager.ShowDecorateDialog): the
	/// building's picture and _Text; OK goes back to OldView.
	/// </summary>
	public class ViewDecorationDialog : ViewGenericDialog
	{
		public string Building;
		public string _Text;

		public override void CreateControls()
		{
			base.CreateControls();
			this["Dialog"].AddChild("Image", new ViewImage("BaseAtlas1,Blank", ViewControlAnchor.TopCenter, new Vector3(0, -70, -1)));
		}

		public override void EnterView()
		{
			Title = "New Decoration!";
			Text = _Text;
			(this["Dialog"]["Image"] as ViewImage).Image = ActorFactory.Factory.Blueprints[Building].GetTag("Image_Default", "BaseAtlas1,Blank");
			base.EnterView();
		}
	}
}
