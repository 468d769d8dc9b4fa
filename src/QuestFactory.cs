/*
 * Quests are read once from the "Quests" data document into a dictionary keyed by ID, filled the
 * first time Factory is read.
 */
using System.Collections.Generic;
using System.Xml;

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
			XmlDocument Doc = DialogFactory.LoadData("Quests");

			// GetElementsByTagName matches quest elements at any depth below the root.
			foreach (XmlElement QuestNode in Doc.DocumentElement.GetElementsByTagName("quest"))
			{
				QuestBlueprint Quest = new QuestBlueprint();
				Quest.ID = QuestNode.GetAttribute("ID");
				Quest.Dungeon = QuestNode.GetAttribute("Dungeon");
				Quest.Text = QuestNode.GetAttribute("Text");
				// Add throws on a repeated ID, which stops the load.
				Quests.Add(Quest.ID, Quest);
			}
		}
	}
}
