using System;
using System.IO;
using System.Linq;
using QualeVel;
using UnityEngine;

/// <summary>
/// The host: builds each scene's root objects (the engine's scene files are not part of the game's code), loads
/// the first scene and runs the frame loop on typed input, a command a line (see README.md).
/// </summary>
public static class Program
{
	public static void Scenes()
	{
		Engine.Scenes["Town"] = () => { Common(); new GameObject("TownController").AddComponent<TownController>(); };
		Engine.Scenes["Adventure"] = () => { Common(); new GameObject("AdventureController").AddComponent<AdventureController>(); };
		// "Main Menu" has no code of its own in the game: it opens the town.
		Engine.Scenes["Main Menu"] = () => Application.LoadLevel("Town");
	}

	static void Common()
	{
		// Both cameras show 768 units of height, as the views' layout assumes; the interface camera looks at its own
		// part of the world, away from the map. The scene's controller is the game's GameController.
		Camera main = new GameObject("Main Camera").AddComponent<Camera>();
		main.orthographicSize = 384;
		main.transform.position = new Vector3(0, 0, -10);
		Camera ui = new GameObject("_UICamera").AddComponent<Camera>();
		ui.orthographicSize = 384;
		ui.transform.position = new Vector3(5000, 0, -10);
	}

	/// <summary>A fresh engine with the first scene loaded and one frame run.</summary>
	public static void Start(string dataPath)
	{
		Engine.Reset();
		UnityEngine.Random.seed = 0;
		if (dataPath != null) Application.persistentDataPath = dataPath;
		Scenes();
		Engine.LoadScene("Town");
		Engine.Frame();
	}

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : null);
		string line;
		while (!Application.Quitting && (line = Console.In.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			Console.Out.Write(Run(line));
		}
		PlayerPrefs.Save();
	}

	/// <summary>Runs one command and returns what it prints; each command runs at least one frame.</summary>
	public static string Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		StringWriter o = new StringWriter();
		if (w.Length == 0) return "";
		switch (w[0])
		{
			case "frames":
				for (int i = int.Parse(w[1]); i > 1; i--) Engine.Frame();
				break;
			case "key":
				// A key code, or an input's name ("North", "Accept", ...): its first bound key.
				string name = string.Join(" ", w.Skip(1));
				int input = Enumerable.Range(0, cInput.length).FirstOrDefault(i => cInput.GetText(i, 0) == name, -1);
				KeyCode k;
				if (!Enum.TryParse(input < 0 ? name : cInput.GetText(input, 1), out k)) { o.WriteLine("no key " + name); break; }
				Input.Press(k);
				break;
			case "tap":
				float x, y;
				if (w.Length == 3 && float.TryParse(w[1], out x) && float.TryParse(w[2], out y)) { FingerGestures.Tap(new Vector2(x, y)); break; }
				string button = string.Join(" ", w.Skip(1));
				Collider c = Engine.AllObjects.Where(g => g.name == button && g.activeInHierarchy && g.layer != 2)
					.Select(g => g.collider).FirstOrDefault(x => x != null && x.enabled);
				if (c == null) { o.WriteLine("nothing to tap named " + button); break; }
				FingerGestures.Tap(ScreenPoint(c.transform.position));
				break;
			case "show":
				Show(o);
				break;
			default:
				o.WriteLine("commands: tap NAME | tap X Y | key NAME | frames N | show | quit");
				return o.ToString();
		}
		Engine.Frame();
		return o.ToString();
	}

	/// <summary>Where a point of the world is on the screen, through the camera nearest to it (the interface's or the map's).</summary>
	static Vector2 ScreenPoint(Vector3 at)
	{
		Camera ui = GameObject.Find("_UICamera").GetComponent<Camera>(), main = GameObject.Find("Main Camera").GetComponent<Camera>();
		Camera near = Vector2.Distance(at, ui.transform.position) < Vector2.Distance(at, main.transform.position) ? ui : main;
		Vector3 s = near.WorldToScreenPoint(at);
		return new Vector2(s.x, s.y);
	}

	static void Show(TextWriter o)
	{
		View current = ViewManager.Manager == null ? null : ViewManager.Manager.CurrentView;
		o.WriteLine("scene " + Application.loadedLevelName + ", view " + (current == null ? "-" : current.ViewID));
		foreach (GameObject g in Engine.AllObjects.Where(g => g.activeInHierarchy && g.layer != 2))
		{
			Vector2 p = ScreenPoint(g.transform.position);
			string where = " @" + p.x.ToString("0") + "," + p.y.ToString("0");
			foreach (exPlane d in g.GetComponents<exPlane>().Where(d => d.Drawn)) o.WriteLine("  " + d + where);
			Collider c = g.collider;
			if (c != null && c.enabled && g.name.Contains("Command")) o.WriteLine("  button " + g.name + where);
		}
	}
}
