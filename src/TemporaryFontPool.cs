using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Small-font texts that are used for a while and then reused.
	/// </summary>
	public static class TemporaryFontPool
	{
		private static List<GameObject> Fonts = new List<GameObject>();

		/// <summary>
		/// A shown, fully opaque small font that goes back to the pool after Life seconds.
		/// </summary>
		public static GameObject GetSmallFont(float Life)
		{
			Fonts.RemoveAll(F => F == null);
			GameObject Font = Fonts.Find(F => !F.activeSelf);
			if (Font == null)
			{
				Font = AssetManager.SmallFontInstance;
				Font.AddComponent<FontPoolTemporary>();
				Fonts.Add(Font);
			}
			Font.SetActive(true);
			exSpriteFont Text = Font.GetComponent<exSpriteFont>();
			Text.topColor = new Color(Text.topColor.r, Text.topColor.g, Text.topColor.b, 1f);
			Text.botColor = new Color(Text.botColor.r, Text.botColor.g, Text.botColor.b, 1f);
			Font.GetComponent<FontPoolTemporary>().Life = Life;
			return Font;
		}
	}
}
