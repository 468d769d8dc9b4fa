using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// One story dialogue: its stages in the order ViewChat shows them.
	/// </summary>
	public class DialogBlueprint
	{
		/// <summary>
		/// Hides the chat's background overlay, so the view behind stays in sight.
		/// </summary>
		public bool nobackground;
		public List<ChatStage> Chat = new List<ChatStage>();
	}
}
