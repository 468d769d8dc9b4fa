/*
 * These tests check story chats and the villagers' quests, driven as the host drives them. They
 * open chats through ViewManager or by tapping what the show output draws, and they move through
 * stages with Return key presses a frame apart. Quest state in QuestManager and jewels in Rules
 * are checked after each step. One test enters a boss level by setting AdventureController's
 * static fields and resetting other statics by reflection.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using QualeVel;
using UnityEngine;
using Xunit;

/// <summary>Story chats, villagers' quests and sayings, driven as the host drives them.</summary>
public class StoryTests
{
	/// <summary>Taps the screen where `show` draws the sprite or text.</summary>
	internal static void TapShown(string drawn)
	{
		// The greedy .* does not cross a newline, so the match takes the last " @x,y" on the line
		// that names the drawn item. Both coordinates may be negative.
		Match m = Regex.Match(Program.Run("show"), Regex.Escape(drawn) + ".* @(-?\\d+),(-?\\d+)");
		Assert.True(m.Success, drawn + " is not shown");
		Program.Run("tap " + m.Groups[1] + " " + m.Groups[2]);
	}

	/// <summary>A free town cell near the middle of the screen, away from the town's buttons.</summary>
	internal static TownCell MiddleCell()
	{
		TownMap map = TownController.Instance.Map;
		Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		TownCell best = null;
		float bestDistance = float.MaxValue;
		foreach (TownCell c in map.Cells)
		{
			// Null and non-kosher cells are scored at the maximum float, so they are never chosen.
			// If every cell is excluded, null is returned.
			float d = c == null || !c.Kosher() ? float.MaxValue : Vector2.Distance(cam.WorldToScreenPoint(map.CellCenter(c.x, c.y)), new Vector2(512, 300));
			if (d < bestDistance) { best = c; bestDistance = d; }
		}
		return best;
	}

	/// <summary>Accept on each stage, a frame apart (a stage takes no key before its first letter is typed).</summary>
	static void Advance(int stages)
	{
		for (int i = 0; i < stages; i++)
		{
			Program.Run("key Return");
			Program.Run("frames 2");
		}
	}

	[Fact]
	public void AStoryChatPlaysItsStagesGivesItsQuestAndJewelsAndReturnsSkipLeaves()
	{
		Program.Start(HostTests.NewDataFolder());
		// The starting jewel count is the baseline for the +10 checks that follow.
		int jewels = Rules.GetResource("Jewel");
		ViewManager.Manager.ShowChat("CouncilMoot2");
		Program.Run("frames 40");
		string shown = Program.Run("show");
		Assert.Contains("view Chat", shown);
		Assert.Contains("text \"Sproggi:\\nTa-da! It was me", shown);

		Advance(1);
		Assert.Contains("Mushroom Elder:", Program.Run("show"));
		// The ten jewels arrive after the first stage, while quest B1 is only given after two more
		// stages.
		Assert.Equal(jewels + 10, Rules.GetResource("Jewel"));
		Assert.False(QuestManager.HasQuest("B1"));
		Advance(2);
		Assert.True(QuestManager.QuestActive("B1"));
		Advance(1);
		shown = Program.Run("show");
		Assert.Contains("view Town", shown);
		Assert.Contains("text \"" + (jewels + 10) + "\"", shown);

		ViewManager.Manager.ShowChat("CouncilMoot2");
		Program.Run("frames 2");
		// Skipping a replay of the same chat must leave the jewels unchanged, so they are not
		// granted a second time.
		Program.Run("tap Command-Skip");
		Assert.Contains("view Town", Program.Run("show"));
		Assert.Equal(jewels + 10, Rules.GetResource("Jewel"));
	}

	[Fact]
	public void AVillagersQuestBubbleOpensItsChatAndTheBossChatCompletesTheQuest()
	{
		Program.Start(HostTests.NewDataFolder());
		// With a zero delay, the town applies quest completions at once when it is shown.
		TownController.DelayQuestComplete = 0f;
		TownCell at = MiddleCell();
		TownController.Instance.AddVillager("Spencer", at.x, at.y);
		Program.Run("frames 2");
		TapShown("TownUIAtlas1,quest_bubble");
		Assert.Contains("text \"Spencer:", Program.Run("show"));
		Advance(2);
		Program.Run("frames 60");
		string shown = Program.Run("show");
		Assert.Contains("view Town", shown);
		Assert.Contains("TownUIAtlas1,wait_bubble", shown);
		Assert.DoesNotContain("quest_bubble", shown);
		Assert.True(QuestManager.QuestActive("A3"));
		// Its wait bubble tells the chat again.
		TapShown("TownUIAtlas1,wait_bubble");
		Assert.Contains("text \"Spencer:", Program.Run("show"));
		Advance(2);

		// The Hills I boss level: the boss greets the hero once it is seen (once a process: reset here).
		typeof(QualeVel.Parts.BossMushroom).GetField("bChat1", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		foreach (string Slot in new[] { "Weapon", "Armor", "Accessory", "Consumable" })
			typeof(AdventureController).Assembly.GetType("QualeVel.PickEquipmentView").GetField(Slot).SetValue(null, null);
		AdventureController._CurrentDungeon = "Hills1_Easy";
		AdventureController._CurrentLevel = 3;
		Application.LoadLevel("Adventure");
		// The show command is polled up to 100 times until the Dungeon view appears.
		for (int i = 0; i < 100 && !Program.Run("show").Contains("view Dungeon"); i++) { }
		foreach (Cell c in AdventureController.CurrentMap_.AllCells)
			foreach (Actor a in c.Actors.ToArray())
				if (a.HasPart("BossMushroom")) a.FireEvent("Seen");
		Program.Run("frames 2");
		Assert.Contains("text \"Sapius:", Program.Run("show"));
		Advance(2);
		Assert.Contains("view Dungeon", Program.Run("show"));
		Assert.True(QuestManager.QuestActive("A3"));

		// Returning to the Town is what turns the quest complete and shows its message.
		AdventureController.Controller.Close("Town");
		Program.Run("frames 3");
		shown = Program.Run("show");
		Assert.Contains("view Town", shown);
		Assert.Contains("text \"Quest complete: You found who sends the mushrooms.\"", shown);
		Assert.True(QuestManager.CompletedQuest("A3"));
		Assert.False(QuestManager.QuestActive("A3"));
	}

	[Fact]
	public void AQuestBubbleWithoutAChatGivesItsQuestThenTheVillagerSaysItsSayings()
	{
		Program.Start(HostTests.NewDataFolder());
		TownCell at = MiddleCell();
		TownController.Instance.AddVillager("Bertha", at.x, at.y);
		Program.Run("frames 2");
		TapShown("TownUIAtlas1,quest_bubble");
		Assert.True(QuestManager.QuestActive("B1"));
		Program.Run("frames 70");
		Assert.DoesNotContain("_bubble", Program.Run("show"));
		TapShown("TownVillagerAtlas1,bertha");
		Assert.Matches("text \"\"(Nice little town you have here.|I came all the way from the woods, you know.)\"\"", Program.Run("show"));

		QuestManager.AddQuest("A3");
		QuestManager.CompletedQuestsMessages.Enqueue("A3");
		QuestManager.Update();
		// Any kosher cell will do here, because the check only looks for the sprite and the
		// absence of a bubble.
		at = TownController.Instance.Map.GetRandomKosherCell();
		TownController.Instance.AddVillager("Spencer", at.x, at.y);
		Program.Run("frames 2");
		string shown = Program.Run("show");
		Assert.Contains("TownVillagerAtlas1,spencer", shown);
		Assert.DoesNotContain("_bubble", shown);
	}

	[Fact]
	public void CompletionsWaitForTheTownAndItsDelayAndDropQuestsNotTaken()
	{
		Program.Start(HostTests.NewDataFolder());
		QuestManager.AddQuest("A3");
		// With a 3-second delay, A3 is still active after 60 frames and completed after 40 more.
		// B1 was never taken, so its completion is dropped rather than creating a quest.
		TownController.DelayQuestComplete = 3f;
		QuestManager.CompletedQuestsMessages.Enqueue("B1");
		QuestManager.CompletedQuestsMessages.Enqueue("A3");
		Program.Run("frames 60");
		Assert.True(QuestManager.QuestActive("A3"));
		Program.Run("frames 40");
		Assert.True(QuestManager.CompletedQuest("A3"));
		Assert.False(QuestManager.HasQuest("B1"));

		// A quest taken again once done is not taken twice.
		QuestManager.AddQuest("A3");
		Assert.False(QuestManager.QuestActive("A3"));
	}

	[Fact]
	public void AQuickChatComesBackWithoutASwitchRunsItsCallbackOnceAndShowsSkipWhenSkippable()
	{
		Program.Start(HostTests.NewDataFolder());
		int called = 0;
		// The callback counts its calls, and true makes the chat skippable, which is why Skip is
		// drawn.
		ViewManager.Manager.QuickChat("Tutorial2_1", () => called++, true);
		Program.Run("frames 2");
		string shown = Program.Run("show");
		Assert.Contains("view Chat", shown);
		Assert.Contains("text \"Skip\"", shown);
		// Opening another chat over the quick chat must still end in the Town view, with the
		// callback run exactly once.
		ViewManager.Manager.ShowChat("Sapius2");
		Assert.Contains("text \"Sproggi:\\nSlimes!", Program.Run("show"));
		Advance(2);
		Assert.Contains("view Town", Program.Run("show"));
		Assert.Equal(1, called);

		ViewManager.Manager.QuickChat("Tutorial2_2");
		Program.Run("frames 2");
		// Without the skippable argument, no Skip text is drawn.
		Assert.DoesNotContain("text \"Skip\"", Program.Run("show"));
	}

	[Fact]
	public void AQuickChatOpenedByAnothersCallbackComesBackToTheSameView()
	{
		Program.Start(HostTests.NewDataFolder());
		Program.Run("tap Command-Options");
		// The callback opens a second quick chat. When that chat ends, the view must be System,
		// the screen open before the first chat.
		ViewManager.Manager.QuickChat("Tutorial2_2", () => ViewManager.Manager.QuickChat("LookingGlassTutorial"));
		Program.Run("frames 2");
		Advance(1);
		Program.Run("frames 40");
		Assert.Contains("text \"Sproggi:\\nSomething is moving", Program.Run("show"));
		Advance(1);
		Assert.Contains("view System", Program.Run("show"));
	}

	[Fact]
	public void AStageWithoutTextIsPassedLikeAnyOther()
	{
		Program.Start(HostTests.NewDataFolder());
		DialogBlueprint Dialog = new DialogBlueprint();
		// The first stage has only a speaker and an emote and no text. It must still be passed by
		// one Return, after which the second stage's text shows.
		Dialog.Chat.Add(new ChatStage { Speaker = "Sproggi", Emote = "SproggiGrin" });
		Dialog.Chat.Add(new ChatStage { Speaker = "Sproggi", Text = "Onwards!" });
		DialogFactory.Factory.Dialogs["EmoteOnly"] = Dialog;
		ViewManager.Manager.ShowChat("EmoteOnly");
		Program.Run("frames 2");
		Advance(1);
		Program.Run("frames 10");
		Assert.Contains("text \"Sproggi:\\nOnwards!", Program.Run("show"));
	}
}
