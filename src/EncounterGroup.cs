using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// A group of entries: Style "PickOne" rolls one of them, chosen by Weight; any other style
	/// rolls every one.
	/// </summary>
	public class EncounterGroup : EncounterEntry
	{
		public string Style;
		public List<EncounterEntry> Items = new List<EncounterEntry>();

		protected override List<string> GenerateOne()
		{
			List<string> Result = new List<string>();
			if (Style == "PickOne")
			{
				int Total = 0;
				foreach (EncounterEntry E in Items)
				{
					Total += E.Weight;
				}
				if (Total <= 0)
				{
					return Result;
				}
				int Pick = Rules.Random(1, Total);
				foreach (EncounterEntry E in Items)
				{
					Pick -= E.Weight;
					if (Pick <= 0)
					{
						Result.AddRange(E.Generate());
						break;
					}
				}
				return Result;
			}
			foreach (EncounterEntry E in Items)
			{
				Result.AddRange(E.Generate());
			}
			return Result;
		}
	}
}
