using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// A named encounter from Data/Encounters: its entries, rolled together.
	/// </summary>
	public class EncounterInfo
	{
		public string Name;
		public List<EncounterEntry> Items = new List<EncounterEntry>();

		public List<string> Generate()
		{
			return EncounterManager.Generate(this);
		}
	}
}
