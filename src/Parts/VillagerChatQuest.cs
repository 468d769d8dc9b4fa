/*
 * Gives a villager a quest offered through chat. On Thinking it shows a quest bubble until the
 * quest is taken, shows a wait bubble while the quest is held but not completed, and closes both
 * afterwards.
 */
using System;
using UnityEngine;
using Random=System.Random;

namespace QualeVel.Parts
{
	public class VillagerChatQuest : IPart
	{
		private bool bOpened;
		public string ChatID = "Tutorial1_3c";
		public string QuestID = "A3";

		public VillagerChatQuest()
		{
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "Thinking");
			Object.RegisterPartEvent(this, "QuestBubbleClicked");
			Object.RegisterPartEvent(this, "WaitBubbleClicked");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "WaitBubbleClicked")
			{
				// Replays the chat with an empty callback, leaving the quest state untouched.
				ViewManager.Manager.ShowChat(ChatID, () =>
				{
				}, null);
				return true;
			}
			if (E.ID == "QuestBubbleClicked")
			{
				// The quest is added and its bubble closed inside the callback passed to ShowChat,
				// not at the moment of the click.
				ViewManager.Manager.ShowChat(ChatID, () =>
				{
					ParentObject.GetPart<TownBrain>().CloseQuestBubble();
					QuestManager.AddQuest(QuestID);
				}, null);
				return true;
			}
			if (E.ID == "Thinking")
			{
				if (!QuestManager.HasQuest(QuestID) && !QuestManager.QuestActive(QuestID))
				{
					ParentObject.GetPart<TownBrain>().ShowQuestBubble();
				}
				else if (QuestManager.HasQuest(QuestID) && !QuestManager.CompletedQuest(QuestID))
				{
					ParentObject.GetPart<TownBrain>().ShowWaitBubble();
				}
				else
				{
					ParentObject.GetPart<TownBrain>().CloseQuestBubble();
					ParentObject.GetPart<TownBrain>().CloseWaitBubble();
				}
				return true;
			}
			return true;
		}
	}
}
