using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A label that is also a button: its text takes the command's name and a collider.
	/// </summary>
	public class ViewButtonLabel : ViewLabel
	{
		string Command;

		public ViewButtonLabel(string _Text, ViewLabelSize _Size, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command, float _WrapWidth = 0)
			: base(_Text, _Size, _Anchor, _Offset, _WrapWidth)
		{
			Command = _Command;
			SelectedCommand = _Command;
		}

		public override void Create()
		{
			base.Create();
			Elements["Text"].name = Command;
			SpriteManager.Instance.MakeCollidable(Elements["Text"]);
		}
	}
}
