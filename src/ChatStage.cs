using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// One line of a dialogue: who says it, what is said, and the quests and jewels it hands
	/// out when it is shown.
	/// </summary>
	public class ChatStage
	{
		public string Text = string.Empty;
		public string Speaker;
		public string DisplayName;
		public string Emote;
		public string Music;
		public List<string> GiveQuest = new List<string>();
		public List<string> CompleteQuest = new List<string>();
		public List<int> GiveJewel = new List<int>();
	}
}
