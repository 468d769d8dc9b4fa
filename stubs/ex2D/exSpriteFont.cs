// Stand-in for the ex2D sprite kit's bitmap-font text (exSpriteFont): the text, its colours, alignment and a plain bounding box. Nothing is drawn.
using System;
using UnityEngine;

/// <summary>
/// A line or block of text in a bitmap font. Its bounding box is worked out plainly: the longest line's characters
/// times their advance (plus tracking), and the line count times the font's line height.
/// </summary>
public class exSpriteFont : exPlane
{
	public enum TextAlign { Left, Center, Right }

	public string text = "";
	public exBitmapFont fontInfo = exBitmapFont.Default;
	public Color topColor = Color.white;
	public Color botColor = Color.white;
	public bool useShadow;
	public bool useOutline;
	public Color outlineColor = Color.black;
	public TextAlign textAlign = TextAlign.Left;
	public float tracking;

	/// <summary>The text's rectangle in local units, placed by the anchor.</summary>
	public Rect boundingRect { get { return LocalRect; } }

	public void Commit() { Committed(); }

	internal override Vector2 Size
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			string[] lines = text.Split('\n');
			float widest = 0;
			foreach (string line in lines)
			{
				float w = 0;
				foreach (char c in line)
				{
					exBitmapFont.CharInfo info = fontInfo.GetCharInfo(c);
					if (info != null) w += info.xadvance + tracking;
				}
				widest = Math.Max(widest, w);
			}
			return new Vector2(widest * ppfScale.x, lines.Length * fontInfo.lineHeight * ppfScale.y);
		}
	}
	internal override int ColorCount { get { return 2; } }
	internal override Color GetColor(int i) { return i == 0 ? topColor : botColor; }
	internal override void SetColor(int i, Color c) { if (i == 0) topColor = c; else botColor = c; }

	public override string ToString() { return "text \"" + text.Replace("\n", "\\n") + "\""; }
}
