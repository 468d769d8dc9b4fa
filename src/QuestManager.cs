using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The player's quests: those taken and not yet done, and those done, both kept in the
	/// prefs. A chat stage completes a quest by queueing its ID in CompletedQuestsMessages; the
	/// queue is worked off by Update.
	/// </summary>
	public static class QuestManager
	{
		/// <summary>
		/// The text of the tutorial overlay; null while no tutorial text is shown.
		/// </summary>
		public static string TutorialText;

		public static Queue<string> CompletedQuestsMessages = new Queue<string>();

		/// <summary>
		/// The quests taken and not yet done, read from the prefs.
		/// </summary>
		public static List<string> ActiveQuests
		{
			get
			{
				return LoadList("ActiveQuests");
			}
		}

		private static List<string> LoadList(string Pref)
		{
			List<string> Ret = new List<string>();
			foreach (string ID in Rules.GetPrefString(Pref, String.Empty).Split(','))
			{
				if (!String.IsNullOrEmpty(ID))
				{
					Ret.Add(ID);
				}
			}
			return Ret;
		}

		private static void SaveList(string Pref, List<string> IDs)
		{
			Rules.SetPrefString(Pref, String.Join(",", IDs.ToArray()));
		}

		/// <summary>
		/// Takes a quest; a quest already taken or done is not taken again.
		/// </summary>
		public static void AddQuest(string ID)
		{
			if (HasQuest(ID))
			{
				return;
			}
			Debug.Log("Quest taken: " + ID);
			List<string> Active = ActiveQuests;
			Active.Add(ID);
			SaveList("ActiveQuests", Active);
		}

		/// <summary>
		/// True once the quest has been taken, whether or not it is done.
		/// </summary>
		public static bool HasQuest(string ID)
		{
			return QuestActive(ID) || CompletedQuest(ID);
		}

		/// <summary>
		/// True while the quest is taken and not yet done.
		/// </summary>
		public static bool QuestActive(string ID)
		{
			return ActiveQuests.Contains(ID);
		}

		public static bool CompletedQuest(string ID)
		{
			return LoadList("CompletedQuests").Contains(ID);
		}

		/// <summary>
		/// Completes each queued quest that is active and announces it. Queued quests that are
		/// not active are dropped.
		/// </summary>
		public static void Update()
		{
			while (CompletedQuestsMessages.Count > 0)
			{
				string ID = CompletedQuestsMessages.Dequeue();
				if (!QuestActive(ID))
				{
					continue;
				}
				Debug.Log("Quest complete: " + ID);
				List<string> Active = ActiveQuests;
				Active.Remove(ID);
				SaveList("ActiveQuests", Active);
				List<string> Completed = LoadList("CompletedQuests");
				Completed.Add(ID);
				SaveList("CompletedQuests", Completed);
				if (QuestFactory.Factory.Quests.ContainsKey(ID))
				{
					ViewEffects.FloatingBannerText("Quest complete: " + QuestFactory.Factory.Quests[ID].Text);
				}
			}
		}
	}
}
