// Stand-in for the ex2D sprite kit's plane (exPlane): the anchor and scale that sprites, fonts and borders share. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of everything the 2D kit draws. It keeps the anchor and the pixel-perfect scale, makes sure its object
/// has a renderer (so <c>renderer.enabled</c> works), and gives the tween stand-ins its colours to fade.
/// </summary>
public class exPlane : MonoBehaviour
{
	public enum Anchor { TopLeft, TopCenter, TopRight, MidLeft, MidCenter, MidRight, BotLeft, BotCenter, BotRight }

	public Anchor anchor = Anchor.MidCenter;
	public Vector2 ppfScale = Vector2.one;

	internal override void OnAdded()
	{
		if (gameObject.GetComponent<Renderer>() == null)
		{
			MeshRenderer r = gameObject.AddComponent<MeshRenderer>();
			// The renderer goes ahead of the plane, so a copy of the object has its renderer before the plane looks for one.
			gameObject.Components.Remove(r);
			gameObject.Components.Insert(gameObject.Components.IndexOf(this), r);
		}
		base.OnAdded();
	}

	/// <summary>The drawn size in local units (before the transform's scale).</summary>
	internal virtual Vector2 Size { get { return Vector2.zero; } }

	/// <summary>The drawn rectangle in local units, placed around the object's origin by the anchor.</summary>
	internal Rect LocalRect
	{
		get
		{
			Vector2 s = Size;
			float w = Math.Abs(s.x), h = Math.Abs(s.y);
			int col = (int)anchor % 3, row = (int)anchor / 3;
			float x = col == 0 ? 0 : col == 1 ? -w / 2 : -w;
			float y = row == 0 ? -h : row == 1 ? -h / 2 : 0;
			return new Rect(x, y, w, h);
		}
	}

	/// <summary>Makes the mesh a quad covering the drawn rectangle.</summary>
	internal void FillQuad(Mesh mesh)
	{
		Rect r = LocalRect;
		mesh.vertices = new[] { new Vector3(r.x, r.y, 0), new Vector3(r.x, r.y + r.height, 0), new Vector3(r.x + r.width, r.y + r.height, 0), new Vector3(r.x + r.width, r.y, 0) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
	}

	/// <summary>After a change: a collision helper beside the plane that follows its size is brought up to date.</summary>
	protected void Committed()
	{
		exCollisionHelper helper = GetComponent<exCollisionHelper>();
		if (helper != null && helper.autoResizeCollision) helper.UpdateCollider();
	}

	/// <summary>The host: whether the plane would be seen (renderer on, object active, not hidden on layer 2, not faded out).</summary>
	public bool Drawn
	{
		get
		{
			Renderer r = gameObject.renderer;
			return r != null && r.enabled && gameObject.activeInHierarchy && gameObject.layer != 2 && (ColorCount == 0 || GetColor(0).a > 0);
		}
	}

	// The colours a tween fades or tints (a sprite's colour; a font's top and bottom colours).
	internal virtual int ColorCount { get { return 0; } }
	internal virtual Color GetColor(int i) { return Color.white; }
	internal virtual void SetColor(int i, Color c) { }

	/// <summary>The planes of the object and of all its children.</summary>
	internal static List<exPlane> AllIn(GameObject go)
	{
		List<exPlane> planes = new List<exPlane>();
		if (go != null) Collect(go.transform, planes);
		return planes;
	}
	static void Collect(Transform t, List<exPlane> planes)
	{
		planes.AddRange(t.gameObject.GetComponents<exPlane>());
		foreach (Transform child in t) Collect(child, planes);
	}
}
