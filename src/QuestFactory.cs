using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The quests by ID, loaded from Resources Data/Quests on first access.
	/// </summary>
	public class QuestFactory
	{
		private static QuestFactory _Factory;
		public static QuestFactory Factory
		{
			get
			{
				if (_Factory == null)
				{
					_Factory = new QuestFactory();
					_Factory.Load();
				}
				return _Factory;
			}
		}

		public Dictionary<string, QuestBlueprint> Quests = new Dictionary<string, QuestBlueprint>();

		private void Load()
		{
			TextAsset Asset = Resources.Load("Data/Quests") as TextAsset;
			if (Asset == null)
			{
				Debug.LogError("Could not load Quests.xml...");
			}
			XmlDocument Doc = new XmlDocument();
			Doc.LoadXml(Asset.text);

			foreach (XmlElement QuestNode in Doc.DocumentElement.GetElementsByTagName("quest"))
			{
				QuestBlueprint Quest = new QuestBlueprint();
				Quest.ID = QuestNode.GetAttribute("ID");
				Quest.Dungeon = QuestNode.GetAttribute("Dungeon");
				Quest.Text = QuestNode.GetAttribute("Text");
				Quests.Add(Quest.ID, Quest);
			}
		}
	}
}
