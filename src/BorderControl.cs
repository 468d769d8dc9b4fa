using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A nine-sliced frame of the given size, made from a border prefab's copy (Elements["Image"]), which takes the
	/// given name unless it is empty.
	/// </summary>
	public class BorderControl : ViewControl
	{
		GameObject Border;

		public BorderControl(GameObject _Border, ViewControlAnchor _Anchor, Vector3 _Offset, string _Name, float _Width, float _Height)
		{
			Border = _Border;
			Anchor = _Anchor;
			Offset = _Offset;
			Width = _Width;
			Height = _Height;
			if (_Name != string.Empty)
			{
				Border.name = _Name;
			}
		}

		public override void Create()
		{
			// A prefab that Resources gives here is an empty object, so its copy gets its frame now.
			exSpriteBorder Frame = Border.GetComponent<exSpriteBorder>() ?? Border.AddComponent<exSpriteBorder>();
			Frame.width = Width;
			Frame.height = Height;
			Frame.Commit();
			AddElement("Image", Border, false);
		}
	}
}
