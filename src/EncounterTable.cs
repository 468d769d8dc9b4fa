using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// An encounter entry that rolls the whole encounter named Name each time.
	/// </summary>
	public class EncounterTable : EncounterEntry
	{
		protected override List<string> GenerateOne()
		{
			return EncounterManager.Generate(Name);
		}
	}
}
