// Stand-in for the ex2D sprite kit's nine-sliced border sprite (exSpriteBorder, with exGUIBorder): size, colour and border widths. Nothing is drawn.
using System;
using UnityEngine;

/// <summary>The border widths of a nine-sliced image (16 pixels each side unless set).</summary>
public class exGUIBorder
{
	public RectOffset border = new RectOffset { left = 16, right = 16, top = 16, bottom = 16 };
}

/// <summary>A frame stretched to width x height from a nine-sliced atlas image.</summary>
public class exSpriteBorder : exPlane
{
	public string atlasName = "";
	public string spriteName = "";
	public Color color = Color.white;
	public float width = 64;
	public float height = 64;
	public exGUIBorder guiBorder = new exGUIBorder();

	public void Commit() { Committed(); }

	/// <summary>Makes the mesh a quad of the border's size (the collision mesh, as the game uses it).</summary>
	public void ForceUpdateMesh(Mesh mesh) { if (mesh != null) FillQuad(mesh); }

	internal override Vector2 Size { get { return new Vector2(width * ppfScale.x, height * ppfScale.y); } }
	internal override int ColorCount { get { return 1; } }
	internal override Color GetColor(int i) { return color; }
	internal override void SetColor(int i, Color c) { color = c; }

	internal override Component CloneFor(GameObject owner)
	{
		exSpriteBorder copy = (exSpriteBorder)base.CloneFor(owner);
		RectOffset b = guiBorder.border;
		copy.guiBorder = new exGUIBorder { border = new RectOffset { left = b.left, right = b.right, top = b.top, bottom = b.bottom } };
		return copy;
	}

	public override string ToString() { return "border " + atlasName + "," + spriteName + " " + width + "x" + height; }
}
