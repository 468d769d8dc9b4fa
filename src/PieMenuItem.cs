using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// One entry of a radial menu: the command it sends, the controller input that picks it, and
	/// its icon.
	/// </summary>
	public class PieMenuItem
	{
		public string command;
		public string Input;
		public Texture2D icon;
	}
}
