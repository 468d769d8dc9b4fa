/*
 * Bundles icon, command and input strings; the constructor takes icon first and input last.
 */
using UnityEngine;

namespace QualeVel
{
	public class RadialAction
	{
		public string	Input;
		public string	Icon;
		public string	Command;
		public RadialAction(string _Icon, string _Command, string _Input)
		{
			Icon = _Icon;
			Command = _Command;
			Input = _Input;
		}
	}
}
