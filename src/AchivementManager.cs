using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The achievements, loaded from Resources Data/Achivements on first access, and tested
	/// against the saved dungeon wins.
	/// </summary>
	public static class AchivementManager
	{
		private static List<AchivementInfo> _Achivements;
		private static Dictionary<string, AchivementInfo> _AchivementsByID;

		public static List<AchivementInfo> Achivements
		{
			get
			{
				if (_Achivements == null)
				{
					Init();
				}
				return _Achivements;
			}
		}

		public static Dictionary<string, AchivementInfo> AchivementsByID
		{
			get
			{
				if (_AchivementsByID == null)
				{
					Init();
				}
				return _AchivementsByID;
			}
		}

		private static void Init()
		{
			_Achivements = new List<AchivementInfo>();
			_AchivementsByID = new Dictionary<string, AchivementInfo>();

			XmlDocument Doc = DialogFactory.LoadData("Achivements");

			foreach (XmlElement Node in Doc.DocumentElement.GetElementsByTagName("achivement"))
			{
				AchivementInfo Info = new AchivementInfo();
				Info.ID = Node.GetAttribute("ID");
				Info.DisplayName = Node.GetAttribute("DisplayName");
				Info.Test = Node.GetAttribute("Test");
				Info.Awards = Node.GetAttribute("Awards");
				_Achivements.Add(Info);
				_AchivementsByID.Add(Info.ID, Info);
			}
		}

		/// <summary>
		/// Whether the achievement is met. Its Test is "Kind:Dungeon", where Kind names the
		/// Rules query that is asked about the dungeon: WonDungeon (won at that difficulty by any
		/// class), WonDungeonWithEveryClass, or WonAllSavageDungeonsWithEveryClass (which takes
		/// no dungeon).
		/// </summary>
		public static bool TestAchivement(string ID)
		{
			string[] Test = AchivementsByID[ID].Test.Split(':');
			switch (Test[0])
			{
				case "WonDungeon":
					return Rules.WonDungeon(Test[1]);
				case "WonDungeonWithEveryClass":
					return Rules.WonDungeonWithEveryClass(Test[1]);
				case "WonAllSavageDungeonsWithEveryClass":
					return Rules.WonAllSavageDungeonsWithEveryClass();
			}
			Debug.LogError("Unknown achivement test: " + AchivementsByID[ID].Test);
			return false;
		}

		public static void SetPlatformAchivement(string ID, int Percent)
		{
			PlatformAchivements.Report(ID, Percent);
		}
	}
}
