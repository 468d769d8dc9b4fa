// Stand-in for the LeanTween tween library: real tweens of scale, rotation, position and alpha, advanced once a frame by the engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInOutQuart, punch }

/// <summary>
/// Tweens on game objects. Alpha tweens fade the sprites, texts and borders of the object and of its children.
/// With the punch ease the value swings out by the given amount and comes back to where it started.
/// </summary>
public static class LeanTween
{
	public static Hashtable hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void alpha(GameObject go, float to, float time) { Tweens.Alpha(go, to, time, false); }
	/// <summary>Fades from the given alpha to the alpha each part has now.</summary>
	public static void alphafrom(GameObject go, float from, float time) { Tweens.Alpha(go, from, time, true); }
	/// <summary>Sets the alpha at once.</summary>
	public static void SetAlpha(GameObject go, float alpha)
	{
		foreach (exPlane p in exPlane.AllIn(go))
			for (int i = 0; i < p.ColorCount; i++) { Color c = p.GetColor(i); c.a = alpha; p.SetColor(i, c); }
	}

	public static void scale(GameObject go, Vector3 to, float time) { Tweens.Scale(go, to, time, LeanTweenType.linear, false); }
	public static void scale(GameObject go, Vector3 to, float time, LeanTweenType ease) { Tweens.Scale(go, to, time, ease, false); }
	/// <summary>Options: "ease" (LeanTweenType), "delay" (seconds), "onComplete" (Action).</summary>
	public static void scale(GameObject go, Vector3 to, float time, Hashtable options)
	{
		LeanTweenType ease = options != null && options["ease"] is LeanTweenType ? (LeanTweenType)options["ease"] : LeanTweenType.linear;
		Tween t = Tweens.Scale(go, to, time, ease, false);
		if (t == null || options == null) return;
		if (options["delay"] != null) t.Delay = Convert.ToSingle(options["delay"]);
		t.OnComplete = options["onComplete"] as Action;
	}
	public static void scalefrom(GameObject go, Vector3 from, float time) { Tweens.Scale(go, from, time, LeanTweenType.linear, true); }
	public static void punchscale(GameObject go, Vector3 amount, float time) { Tweens.Scale(go, amount, time, LeanTweenType.punch, false); }

	/// <summary>Turns to the given angles (degrees).</summary>
	public static void rotate(GameObject go, Vector3 to, float time) { Tweens.Rotate(go, to, time, Tweens.Linear, false); }
	/// <summary>Swings the z angle out by the amount (degrees) and back.</summary>
	public static void punchrotate(GameObject go, float amount, float time) { Tweens.Rotate(go, new Vector3(0, 0, amount), time, Tweens.Punch, true); }

	public static void moveby(GameObject go, Vector3 by, float time)
	{
		Tweens.Add(go, time, Tweens.Linear, Tweens.Vector(go, t => t.position, (t, v) => t.position = v, by, false, true));
	}

	/// <summary>Jumps each tween of the object to its end and runs its completion.</summary>
	public static void finish(GameObject go) { Tweens.Finish(go); }
}

/// <summary>One running tween: after its delay it captures where it starts, then applies its curve each frame.</summary>
internal class Tween
{
	internal GameObject Target;
	internal float Duration, Delay, Passed;
	internal Func<float, float> Curve;
	internal Action Begin;
	internal Action<float> Apply;
	internal Action OnComplete;
	internal bool bStarted, bDone;

	internal void Start()
	{
		if (bStarted) return;
		bStarted = true;
		if (Begin != null) Begin();
	}

	internal void End()
	{
		bDone = true;
		Start();
		Apply(Curve(1));
		if (OnComplete != null) OnComplete();
	}
}

/// <summary>The tween machinery LeanTween and iTween share: the running tweens, stepped on Engine.FrameUpdate.</summary>
internal static class Tweens
{
	static List<Tween> All = new List<Tween>();

	static Tweens() { Engine.FrameUpdate += Update; }

	internal static float Linear(float t) { return t; }
	internal static float InOutQuart(float t) { return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2; }
	/// <summary>Out to 1 and back, a few dying swings, ending at exactly 0.</summary>
	internal static float Punch(float t) { return t >= 1 ? 0 : (float)Math.Sin(t * Math.PI * 4) * (1 - t); }
	internal static float Shake(float t) { return t >= 1 ? 0 : (float)Math.Sin(t * Math.PI * 10) * (1 - t); }
	internal static Func<float, float> Curve(LeanTweenType ease)
	{
		switch (ease)
		{
			case LeanTweenType.easeInOutQuart: return InOutQuart;
			case LeanTweenType.punch: return Punch;
			default: return Linear;
		}
	}

	internal static Tween Add(GameObject go, float time, Func<float, float> curve, Tween t)
	{
		if (go == null || t == null) return null;
		t.Target = go;
		t.Duration = time;
		t.Curve = curve;
		All.Add(t);
		return t;
	}

	/// <summary>
	/// A tween of a transform vector. "From": the given value is where it starts (set at once) and it ends where it is
	/// now. "By" (or a punch): it ends at the start plus the given value. Otherwise it ends at the given value.
	/// </summary>
	internal static Tween Vector(GameObject go, Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 value, bool bFrom, bool bBy)
	{
		if (go == null) return null;
		Transform tr = go.transform;
		Vector3 start = Vector3.zero, end = Vector3.zero;
		Tween t = new Tween();
		if (bFrom)
		{
			start = value;
			end = get(tr);
			set(tr, start);
		}
		else t.Begin = () => { start = get(tr); end = bBy ? start + value : value; };
		t.Apply = e => set(tr, start + (end - start) * e);
		return t;
	}

	internal static Tween Scale(GameObject go, Vector3 value, float time, LeanTweenType ease, bool bFrom)
	{
		return Add(go, time, Curve(ease), Vector(go, t => t.localScale, (t, v) => t.localScale = v, value, bFrom, ease == LeanTweenType.punch));
	}

	internal static Tween Rotate(GameObject go, Vector3 value, float time, Func<float, float> curve, bool bBy)
	{
		return Add(go, time, curve, Vector(go, t => t.localEulerAngles, (t, v) => t.localEulerAngles = v, value, false, bBy));
	}

	/// <summary>Colours of the object's planes and its children's, each from its own start to its own end.</summary>
	internal static Tween Colors(GameObject go, float time, Func<Color, Color> from, Func<Color, Color> to, bool bFrom)
	{
		if (go == null) return null;
		List<exPlane> planes = exPlane.AllIn(go);
		List<Color[]> starts = new List<Color[]>(), ends = new List<Color[]>();
		Tween t = new Tween();
		Action capture = () =>
		{
			foreach (exPlane p in planes)
			{
				Color[] s = new Color[p.ColorCount], e = new Color[p.ColorCount];
				for (int i = 0; i < s.Length; i++) { Color c = p.GetColor(i); s[i] = from(c); e[i] = to(c); }
				starts.Add(s);
				ends.Add(e);
			}
		};
		t.Apply = k =>
		{
			for (int n = 0; n < planes.Count; n++)
				if (planes[n] != null)
					for (int i = 0; i < starts[n].Length; i++) planes[n].SetColor(i, Color.Lerp(starts[n][i], ends[n][i], k));
		};
		if (bFrom) { capture(); t.Apply(0); }
		else t.Begin = capture;
		return Add(go, time, Linear, t);
	}

	static Color WithAlpha(Color c, float a) { c.a = a; return c; }

	/// <summary>To the alpha, or (from) from the alpha back to what each part has now.</summary>
	internal static Tween Alpha(GameObject go, float alpha, float time, bool bFrom)
	{
		if (bFrom) return Colors(go, time, c => WithAlpha(c, alpha), c => c, true);
		return Colors(go, time, c => c, c => WithAlpha(c, alpha), false);
	}

	internal static void Finish(GameObject go)
	{
		foreach (Tween t in All.ToArray())
			if (!t.bDone && (object)t.Target == (object)go)
			{
				All.Remove(t);
				if (t.Target != null) t.End();
			}
	}

	static void Update()
	{
		foreach (Tween t in All.ToArray())
		{
			if (t.bDone) continue;
			if (t.Target == null) { t.bDone = true; All.Remove(t); continue; }
			t.Passed += Time.deltaTime;
			if (t.Passed < t.Delay - 1e-4f) continue;
			t.Start();
			float k = t.Duration <= 0 ? 1 : (t.Passed - t.Delay) / t.Duration;
			if (k >= 1 - 1e-4f)
			{
				All.Remove(t);
				t.End();
			}
			else t.Apply(t.Curve(Math.Max(k, 0)));
		}
	}
}
