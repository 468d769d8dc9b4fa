// Stand-in for the cInput key-binding kit: named inputs bound to a primary and a secondary key, remappable and kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named inputs, each bound to up to two keys (KeyCode names; "None" for none). Bindings are saved in PlayerPrefs
/// when changed and read back when SetKey defines a name that has a saved binding. While waiting for a key to
/// bind (scanning) every input reads as not pressed.
/// </summary>
public static class cInput
{
	class Binding
	{
		public string Name;
		public KeyCode[] Keys = new KeyCode[2];
	}

	static List<Binding> Inputs = new List<Binding>();
	static int ClearedFrame = -1;
	static Binding Waiting;
	static int WaitingColumn, WaitingSince;

	static cInput() { Engine.FrameUpdate += Scan; }

	/// <summary>How many inputs are defined.</summary>
	public static int length { get { return Inputs.Count; } }
	/// <summary>True while ChangeKey(name, column) waits for the next key; set false, the wait ends and binds nothing.</summary>
	public static bool scanning { get { return Waiting != null; } set { if (!value) Waiting = null; } }

	/// <summary>Defines an input with its default keys; a binding saved earlier wins. An input already defined is left alone.</summary>
	public static void SetKey(string name, string primary, string secondary = "")
	{
		if (Find(name) != null) return;
		Binding b = new Binding { Name = name };
		b.Keys[0] = Parse(primary);
		b.Keys[1] = Parse(secondary);
		string saved = PlayerPrefs.GetString(PrefKey(name), null);
		if (saved != null)
		{
			string[] keys = saved.Split('|');
			if (keys.Length == 2) { b.Keys[0] = Parse(keys[0]); b.Keys[1] = Parse(keys[1]); }
		}
		Inputs.Add(b);
	}

	public static bool GetKey(string name) { return Any(name, Input.GetKey); }
	/// <summary>Pressed this frame, unless ClearDownInputs was called this frame.</summary>
	public static bool GetKeyDown(string name) { return ClearedFrame != Time.frameCount && Any(name, Input.GetKeyDown); }
	public static bool GetKeyUp(string name) { return Any(name, Input.GetKeyUp); }

	/// <summary>For the rest of this frame no input reads as pressed down (the press has been used).</summary>
	public static void ClearDownInputs() { ClearedFrame = Time.frameCount; }

	/// <summary>Column 0: the input's name; 1: its primary key; 2: its secondary key ("None" when unbound).</summary>
	public static string GetText(int action, int column)
	{
		if (action < 0 || action >= Inputs.Count) return "";
		Binding b = Inputs[action];
		if (column == 0) return b.Name;
		if (column == 1 || column == 2) return b.Keys[column - 1].ToString();
		return "";
	}

	/// <summary>Binds the input's primary (column 1) or secondary (column 2) key, and saves it.</summary>
	public static void ChangeKey(string name, int column, string key)
	{
		Binding b = Find(name);
		if (b == null || column < 1 || column > 2) return;
		b.Keys[column - 1] = Parse(key);
		Save(b);
	}

	/// <summary>The next key pressed (from the next frame on) becomes the input's primary (1) or secondary (2) key.</summary>
	public static void ChangeKey(string name, int column)
	{
		Binding b = Find(name);
		if (b == null || column < 1 || column > 2) return;
		Waiting = b;
		WaitingColumn = column;
		WaitingSince = Time.frameCount;
	}

	static void Scan()
	{
		if (Waiting == null || Time.frameCount <= WaitingSince) return;
		foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
		{
			if (k == KeyCode.None || !Input.GetKeyDown(k)) continue;
			Binding b = Waiting;
			Waiting = null;
			b.Keys[WaitingColumn - 1] = k;
			Save(b);
			return;
		}
	}

	static bool Any(string name, Func<KeyCode, bool> test)
	{
		if (Waiting != null) return false;
		Binding b = Find(name);
		if (b == null) return false;
		foreach (KeyCode k in b.Keys) if (k != KeyCode.None && test(k)) return true;
		return false;
	}

	static Binding Find(string name) { return Inputs.Find(b => b.Name == name); }
	static string PrefKey(string name) { return "cInput:" + name; }
	static void Save(Binding b)
	{
		PlayerPrefs.SetString(PrefKey(b.Name), b.Keys[0] + "|" + b.Keys[1]);
		PlayerPrefs.Save();
	}
	static KeyCode Parse(string key)
	{
		KeyCode k;
		return !string.IsNullOrEmpty(key) && Enum.TryParse(key, true, out k) ? k : KeyCode.None;
	}
}
