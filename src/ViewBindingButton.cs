using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A button showing the key bound to an input, in readable form; tapping it fires its remap command.
	/// </summary>
	public class ViewBindingButton : ViewGenericButton
	{
		public ViewBindingButton(string _Key, int _Width, int _Height, ViewControlAnchor _Anchor, Vector3 _Offset, string _Command)
			: base(MapReadable(_Key), _Width, _Height, _Anchor, _Offset, _Command)
		{
		}

		/// <summary>A key or input name as a player reads it: "Alpha1" is "1", "UpArrow" is "Up", "None" is blank.</summary>
		public static string MapReadable(string _Name)
		{
			if (_Name == "None")
			{
				return string.Empty;
			}
			if (_Name.StartsWith("Alpha"))
			{
				return _Name.Substring(5);
			}
			return _Name.Replace("Arrow", string.Empty);
		}
	}
}
