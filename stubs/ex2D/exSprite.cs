// Stand-in for the ex2D sprite kit's sprite (exSprite): which atlas sprite it shows, its colour, size, scale and flip. Nothing is drawn.
using System;
using UnityEngine;

/// <summary>
/// A sprite from an atlas, named as the game names it ("Atlas,Sprite" split in two). Without the atlas its size is
/// unknown, so width and height are 64 until set.
/// </summary>
public class exSprite : exPlane
{
	public string atlasName = "";
	public string spriteName = "";
	public Color color = Color.white;
	public bool customSize;
	public float width = 64;
	public float height = 64;
	public Vector2 scale = Vector2.one;
	bool bHFlipped;

	public bool isHFlipped { get { return bHFlipped; } }
	/// <summary>Mirrors the sprite left to right (a second call undoes it).</summary>
	public void HFlip() { bHFlipped = !bHFlipped; }

	public void SetSprite(string atlasName, string spriteName)
	{
		this.atlasName = atlasName ?? "";
		this.spriteName = spriteName ?? "";
	}

	public void Commit() { Committed(); }

	internal override Vector2 Size { get { return new Vector2(width * scale.x * ppfScale.x, height * scale.y * ppfScale.y); } }
	internal override int ColorCount { get { return 1; } }
	internal override Color GetColor(int i) { return color; }
	internal override void SetColor(int i, Color c) { color = c; }

	public override string ToString() { return "sprite " + atlasName + "," + spriteName; }
}
