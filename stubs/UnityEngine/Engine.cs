// Stand-in for the game engine's (UnityEngine) runtime: the frame loop, scenes, Time, Screen, Input, Physics, Application, PlayerPrefs, Debug, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the engine: the scene table, and the frame loop that runs the game's scripts. Not a type of
	/// the real engine: the host (play/) and the tests drive the game through it.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		internal static List<Object> PendingDestroy = new List<Object>();
		/// <summary>Each scene's builder, by name: it creates the scene's root objects and components.</summary>
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		/// <summary>Run once a frame after the scripts (plugins such as the tween library hang their work here).</summary>
		public static event Action FrameUpdate;
		internal static string PendingLevel;
		public const float FrameTime = 1f / 30f;

		public static IEnumerable<GameObject> AllObjects { get { return Objects.Where(o => !o.bDestroyed).ToArray(); } }

		/// <summary>Destroys every object, forgets every script, and resets the clock and input: a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray()) DestroyNow(go);
			Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); PendingDestroy.Clear();
			PendingLevel = null;
			Time.time = 0; Time.frameCount = 0;
			Input.Clear();
			Application.Quitting = false;
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in Objects.ToArray())
				if (go.transform.parent == null && !go.bKeepOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Action build;
			if (!Scenes.TryGetValue(name, out build)) throw new ArgumentException("No scene named " + name);
			build();
		}

		/// <summary>One frame: Start, Update, coroutines, LateUpdate, the plugins' updates, destroys, then a pending level load.</summary>
		public static void Frame()
		{
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;
			Time.frameCount++;
			foreach (MonoBehaviour b in Behaviours.ToArray()) if (Runs(b) && !b.bStarted) { b.bStarted = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours.ToArray()) if (Runs(b) && b.bStarted) Call(b, "Update");
			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c.bDone || c.Owner == null || !c.Owner.gameObject.activeInHierarchy) { c.bDone = true; continue; }
				c.Step();
			}
			Coroutines.RemoveAll(c => c.bDone);
			foreach (MonoBehaviour b in Behaviours.ToArray()) if (Runs(b) && b.bStarted) Call(b, "LateUpdate");
			if (FrameUpdate != null) FrameUpdate();
			foreach (Object o in PendingDestroy.ToArray()) DestroyNow(o);
			PendingDestroy.Clear();
			Input.EndFrame();
			if (PendingLevel != null)
			{
				string level = PendingLevel;
				PendingLevel = null;
				LoadScene(level);
			}
		}

		static bool Runs(MonoBehaviour b)
		{
			if (b.bDestroyed || !b.enabled || !b.gameObject.activeInHierarchy) return false;
			if (!b.bAwoken) Awake(b);
			return true;
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (b.bAwoken) return;
			b.bAwoken = true;
			Call(b, "Awake");
		}

		internal static void DestroyNow(Object o)
		{
			if (o.bDestroyed) return;
			o.OnDestroyed();
			o.bDestroyed = true;
		}

		static Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
		internal static void Call(MonoBehaviour b, string message)
		{
			Type t = b.GetType();
			string key = t.FullName + ":" + message;
			MethodInfo m;
			if (!Methods.TryGetValue(key, out m))
			{
				for (Type s = t; s != null && m == null && s != typeof(MonoBehaviour); s = s.BaseType)
					m = s.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				Methods[key] = m;
			}
			if (m == null) return;
			// As in the engine, a script's exception is logged and the frame goes on.
			object result;
			try { result = m.Invoke(b, null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return; }
			if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
		}

	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine: nested enumerators, null, WaitForEndOfFrame and other coroutines, a step a frame.</summary>
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal bool bDone;
		Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		Coroutine WaitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Stack.Push(routine); }

		internal void Step()
		{
			if (WaitFor != null && !WaitFor.bDone) return;
			WaitFor = null;
			while (Stack.Count > 0)
			{
				IEnumerator top = Stack.Peek();
				bool more;
				// A coroutine that throws is logged and ends, as in the engine.
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); bDone = true; return; }
				if (!more) { Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { Stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine) WaitFor = (Coroutine)y;
				return;
			}
			bDone = true;
		}
	}

	public static class Time
	{
		public static float deltaTime = Engine.FrameTime;
		public static float time;
		public static int frameCount;
		public static float fixedTime { get { return time; } }
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 132;
		public static bool fullScreen;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full, int refreshRate) { width = w; height = h; fullScreen = full; }
		public static void SetResolution(int w, int h, bool full) { SetResolution(w, h, full, 60); }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, LeftArrow, RightArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, BackQuote, Minus, Equals, Comma, Period, Slash,
		Mouse0, Mouse1, Mouse2,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	/// <summary>Keys and mouse buttons as the host sets them: a key pressed by the host is down for one frame.</summary>
	public static class Input
	{
		static HashSet<KeyCode> Down = new HashSet<KeyCode>(), Held = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
		static HashSet<int> MouseDown = new HashSet<int>(), MouseUp = new HashSet<int>();
		public static Vector3 mousePosition;
		public static float MouseWheel;

		/// <summary>The host: the key goes down this frame and up the next.</summary>
		public static void Press(KeyCode key) { Down.Add(key); Held.Add(key); }

		internal static void EndFrame()
		{
			Up.Clear();
			foreach (KeyCode k in Held.ToArray()) if (!Down.Contains(k)) { Held.Remove(k); Up.Add(k); }
			Down.Clear();
			MouseUp.Clear();
			foreach (int b in MouseDown) MouseUp.Add(b);
			MouseDown.Clear();
			MouseWheel = 0;
		}
		internal static void Clear() { Down.Clear(); Held.Clear(); Up.Clear(); MouseDown.Clear(); MouseUp.Clear(); MouseWheel = 0; }

		public static bool GetKeyDown(KeyCode k) { return Down.Contains(k); }
		public static bool GetKey(KeyCode k) { return Held.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return Up.Contains(k); }
		public static bool anyKeyDown { get { return Down.Count > 0 || MouseDown.Count > 0; } }
		public static bool GetMouseButtonDown(int b) { return MouseDown.Contains(b); }
		public static bool GetMouseButtonUp(int b) { return MouseUp.Contains(b); }
		public static float GetAxis(string name) { return name == "Mouse ScrollWheel" ? MouseWheel : 0; }
	}

	public static class Physics
	{
		/// <summary>Every enabled collider of an active object whose box the ray crosses, nearest first; layer 2 ("Ignore Raycast") is skipped.</summary>
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (go.bDestroyed || go.layer == 2 || !go.activeInHierarchy) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					Vector3 min, max;
					float t;
					if (c.enabled && c.Box(out min, out max) && Crosses(ray, min, max, out t))
						hits.Add(new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(new Ray(origin, direction)); }

		static bool Crosses(Ray r, Vector3 min, Vector3 max, out float t)
		{
			float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
			float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
			float[] a = { min.x, min.y, min.z }, b = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-6f)
				{
					if (o[i] < a[i] || o[i] > b[i]) { t = 0; return false; }
					continue;
				}
				float t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
				lo = Math.Max(lo, Math.Min(t1, t2));
				hi = Math.Min(hi, Math.Max(t1, t2));
			}
			t = Math.Max(lo, 0);
			return hi >= lo && hi >= 0;
		}
	}

	public static class Application
	{
		public static string loadedLevelName = "";
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static bool Quitting;
		/// <summary>Loads the named scene at the end of the frame: the old scene's objects go, the new one is built.</summary>
		public static void LoadLevel(string name) { Engine.PendingLevel = name; }
		public static void Quit() { PlayerPrefs.Save(); Quitting = true; }
	}

	/// <summary>Preferences kept in a file, prefs.txt, under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> Values;
		static string LoadedFrom;
		static string FileName { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		static Dictionary<string, string> All
		{
			get
			{
				if (Values == null || LoadedFrom != FileName)
				{
					Values = new Dictionary<string, string>();
					LoadedFrom = FileName;
					if (File.Exists(FileName))
						foreach (string line in File.ReadAllLines(FileName))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return Values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		/// <summary>Forgets what is in memory, so the next read comes from the file (as after a restart).</summary>
		public static void Reload() { Values = null; }

		public static bool HasKey(string key) { return All.ContainsKey(key); }
		public static void DeleteAll() { All.Clear(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { string v; int i; return All.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : def; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { string v; return All.TryGetValue(key, out v) ? v : def; }
		public static void SetInt(string key, int value) { All[key] = value.ToString(); }
		public static void SetString(string key, string value) { All[key] = value; }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FileName, All.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}
}
