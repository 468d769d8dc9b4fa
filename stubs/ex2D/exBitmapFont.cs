// Stand-in for the ex2D sprite kit's bitmap font (exBitmapFont): a plain fixed-width font.
using System;
using UnityEngine;

/// <summary>A fixed-width font: every character advances by charWidth; lines are lineHeight apart.</summary>
public class exBitmapFont : UnityEngine.Object
{
	public class CharInfo
	{
		public int id;
		public float xadvance;
	}

	/// <summary>The font a new text uses until another is set.</summary>
	public static exBitmapFont Default = new exBitmapFont { name = "Default" };

	public float charWidth = 10;
	public float lineHeight = 20;

	public CharInfo GetCharInfo(char c) { return new CharInfo { id = c, xadvance = charWidth }; }
}
