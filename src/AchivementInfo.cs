using System;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// One achievement: its name, the test that tells whether it is met (see
	/// AchivementManager.TestAchivement) and its awards, a ';'-separated list such as
	/// "J;M:Bertha;G:500".
	/// </summary>
	public class AchivementInfo
	{
		public string ID;
		public string DisplayName;
		public string Test;
		public string Awards;

		/// <summary>
		/// Lists the awards among those the dungeon-complete screen shows for the current run.
		/// Outside a run there is no such screen, and nothing is listed.
		/// </summary>
		public void AddAwardsToCompleteDisplay()
		{
			if (AdventureController.Controller == null)
			{
				return;
			}
			foreach (string Award in Awards.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				AdventureController.Controller.AwardsCollected.Add(Award);
			}
		}
	}
}
