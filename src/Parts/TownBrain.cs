using System;
using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// A villager in town. Every ThinkDelay seconds it fires "Thinking", on which its quest parts show or close
	/// its bubbles. Tapped, it fires "QuestBubbleClicked" or "WaitBubbleClicked" while that bubble shows, and
	/// otherwise says one of its sayings.
	/// </summary>
	public class TownBrain : IPart
	{
		public float ThinkDelay = 2f;
		float NextThink;

		public override void Update()
		{
			NextThink -= Time.deltaTime;
			if (NextThink <= 0f)
			{
				NextThink = ThinkDelay;
				ParentObject.FireEvent("Thinking");
			}
		}

		public void ShowQuestBubble()
		{
			ShowBubble("QuestBubble", "TownUIAtlas1,quest_bubble");
		}

		public void CloseQuestBubble()
		{
			CloseBubble("QuestBubble");
		}

		public void ShowWaitBubble()
		{
			ShowBubble("WaitBubble", "TownUIAtlas1,wait_bubble");
		}

		public void CloseWaitBubble()
		{
			CloseBubble("WaitBubble");
		}

		/// <summary>
		/// The bubble floats over the villager's head; a tap on it leads back to the villager.
		/// </summary>
		void ShowBubble(string Name, string Sprite)
		{
			if (ParentObject.pPhysics.Skeleton.HasNamedBone(Name))
			{
				return;
			}
			GameObject Bubble = SpriteManager.Instance.CreateCollidableSprite(Sprite);
			Bubble.AddComponent<HitTestTag>().ParentActor = ParentObject;
			ParentObject.pPhysics.Skeleton.AddNamedBone(Name, Bubble, true);
			ParentObject.pPhysics.Skeleton.NamedBones[Name].Offset = new Vector3(0f, 110f, -10f);
		}

		void CloseBubble(string Name)
		{
			if (ParentObject.pPhysics.Skeleton.HasNamedBone(Name))
			{
				ParentObject.pPhysics.Skeleton.DestroyNamedBone(Name);
			}
		}

		public void Tapped()
		{
			if (ParentObject.pPhysics.Skeleton.HasNamedBone("QuestBubble"))
			{
				ParentObject.FireEvent("QuestBubbleClicked");
				return;
			}
			if (ParentObject.pPhysics.Skeleton.HasNamedBone("WaitBubble"))
			{
				ParentObject.FireEvent("WaitBubbleClicked");
				return;
			}
			ParentObject.PlayOneoffOverlayText(VillagerChatManager.GetSaying(ParentObject.Blueprint).Text, 3f, new Vector3(0f, 120f, -20f));
		}
	}
}
