using System;
using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// One entry of an encounter (an object, a table or a group): rolled against Chance (percent,
	/// always when absent) and repeated Number times (a dice string, once when absent). Weight
	/// counts when a "PickOne" group picks one of its entries.
	/// </summary>
	public abstract class EncounterEntry
	{
		public string Name;
		public string Number;
		public string Chance;
		public int Weight = 1;

		public List<string> Generate()
		{
			List<string> Items = new List<string>();
			if (!String.IsNullOrEmpty(Chance) && Rules.Random(1, 100) > Convert.ToInt32(Chance))
			{
				return Items;
			}
			int n = String.IsNullOrEmpty(Number) ? 1 : Rules.Roll(Number);
			for (int i = 0; i < n; i++)
			{
				Items.AddRange(GenerateOne());
			}
			return Items;
		}

		/// <summary>
		/// The blueprint names one roll of this entry gives.
		/// </summary>
		protected abstract List<string> GenerateOne();
	}
}
