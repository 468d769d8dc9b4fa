// Stand-in for the iTween tween library: the calls the game makes, run on the LeanTween stand-in's tweens, plus PointOnPath.
using System;
using UnityEngine;

/// <summary>iTween's static calls. Tweens run on the same machinery as LeanTween's, so Finish ends either kind.</summary>
public static class iTween
{
	/// <summary>Turns to the given angles (degrees).</summary>
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { Tweens.Rotate(target, rotation, time, Tweens.Linear, false); }
	/// <summary>Turns by the given amount of whole turns (1 = 360 degrees).</summary>
	public static void RotateBy(GameObject target, Vector3 amount, float time) { Tweens.Rotate(target, amount * 360f, time, Tweens.Linear, true); }
	/// <summary>Shakes the scale by up to the amount, dying away and ending where it started.</summary>
	public static void ShakeScale(GameObject target, Vector3 amount, float time)
	{
		Tweens.Add(target, time, Tweens.Shake, Tweens.Vector(target, t => t.localScale, (t, v) => t.localScale = v, amount, false, true));
	}
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Tweens.Scale(target, scale, time, LeanTweenType.linear, false); }
	/// <summary>Scales from the given scale back to the scale it has now.</summary>
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { Tweens.Scale(target, scale, time, LeanTweenType.linear, true); }
	/// <summary>Tints the object and its children from the colour back to their own colours.</summary>
	public static void ColorFrom(GameObject target, Color color, float time) { Tweens.Colors(target, time, c => color, c => c, true); }
	public static void FadeTo(GameObject target, float alpha, float time) { Tweens.Alpha(target, alpha, time, false); }
	public static void FadeFrom(GameObject target, float alpha, float time) { Tweens.Alpha(target, alpha, time, true); }
	/// <summary>Jumps each tween of the object to its end.</summary>
	public static void Finish(GameObject target) { Tweens.Finish(target); }

	/// <summary>
	/// The point a fraction (0..1) of the way along a Catmull-Rom curve through the points; the fraction is shared
	/// evenly between the path's sections.
	/// </summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path == null || path.Length == 0) return Vector3.zero;
		if (path.Length == 1) return path[0];
		int n = path.Length;
		Vector3[] p = new Vector3[n + 2];
		Array.Copy(path, 0, p, 1, n);
		p[0] = path[0] + (path[0] - path[1]);
		p[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		int sections = n - 1;
		float t = Mathf.Clamp01(percent) * sections;
		int s = Math.Min((int)Math.Floor(t), sections - 1);
		float u = t - s;
		Vector3 a = p[s], b = p[s + 1], c = p[s + 2], d = p[s + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
