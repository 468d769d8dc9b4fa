/*
 * Offers a quest without chat: Thinking shows the quest bubble while the quest is neither held nor
 * active, and a click adds the quest and closes the bubble.
 */
using System;
using UnityEngine;
using Random=System.Random;

namespace QualeVel.Parts
{
	public class VillagerQuest : IPart
	{
		private bool bOpened;
		public string QuestID = "A3";
		public VillagerQuest()
		{
			
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "Thinking");
			Object.RegisterPartEvent(this, "QuestBubbleClicked");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "QuestBubbleClicked")
			{
				QuestManager.AddQuest(QuestID);
				ParentObject.GetPart<TownBrain>().CloseQuestBubble();
				return true;
			}
			if (E.ID == "Thinking")
			{
				// Unlike VillagerChatQuest, this part never shows a wait bubble or closes bubbles
				// on Thinking.
				if (!QuestManager.HasQuest(QuestID) && !QuestManager.QuestActive(QuestID))
				{
					ParentObject.GetPart<TownBrain>().ShowQuestBubble();
				}
				return true;
			}
			return true;
		}
	}
}
