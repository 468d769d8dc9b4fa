using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A framed button with a caption. The frame (Elements["ButtonFace"], an exSpriteBorder of the given size)
	/// takes the command's name and a collider; the caption (Elements["Text"]) sits on it.
	/// </summary>
	public class ViewGenericButton : ViewControl
	{
		string Caption;
		GameObject StartFace;
		string Command;
		bool bStartEnabled;

		public ViewGenericButton(string _Text, int _Width, int _Height, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command, string _InfoCommand = "", bool _bEnabled = false)
			: this(_Text, null, _Width, _Height, _Anchor, _Offset, _Command)
		{
			InfoCommand = _InfoCommand;
			bStartEnabled = _bEnabled;
		}

		/// <summary>With a face of its own (a frame such as AssetManager.BrownButtonPrefab) in place of the usual one.</summary>
		public ViewGenericButton(string _Text, GameObject _Face, int _Width, int _Height, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command)
		{
			Caption = _Text;
			StartFace = _Face;
			Width = _Width;
			Height = _Height;
			Anchor = _Anchor;
			Offset = _Offset;
			Command = _Command;
			SelectedCommand = _Command;
		}

		public override void Create()
		{
			GameObject Face = StartFace != null ? StartFace : AssetManager.NewBorder("Prefabs/GenericButton");
			Face.name = Command;
			Face.GetComponent<exSpriteBorder>().width = Width;
			Face.GetComponent<exSpriteBorder>().height = Height;
			AddElement("ButtonFace", SpriteManager.Instance.MakeCollidable(Face), bStartEnabled);

			GameObject Label = AssetManager.MediumFontInstance;
			Label.transform.parent = Face.transform;
			Label.transform.localPosition = new Vector3(0, 0, -1);
			AddElement("Text", Label, bStartEnabled);
			Text = Caption;
		}

		public exSpriteBorder Face { get { return Elements["ButtonFace"].GetComponent<exSpriteBorder>(); } }

		public exSpriteFont Font { get { return Elements["Text"].GetComponent<exSpriteFont>(); } }

		public string Text
		{
			set
			{
				Font.text = value;
				Font.Commit();
			}
		}
	}
}
