using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// An encounter entry that gives one blueprint name each roll.
	/// </summary>
	public class EncounterObject : EncounterEntry
	{
		public string Blueprint;

		protected override List<string> GenerateOne()
		{
			return new List<string> { Blueprint };
		}
	}
}
