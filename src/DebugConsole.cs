using System.Collections.Generic;
using QualeVel;
using UnityEngine;

/// <summary>
/// The in-game console: keeps the last lines logged to it and, while open, shows them as text at the top left
/// of the UI camera's view. Opening it also opens the scene's debug screen.
/// </summary>
public static class DebugConsole
{
	const int MaxLines = 20;

	static List<string> Lines = new List<string>();
	static GameObject Text;
	static bool _IsOpen;

	public static bool IsOpen
	{
		get
		{
			return _IsOpen;
		}
		set
		{
			_IsOpen = value;
			Refresh();
			if (value)
			{
				OpenDebugScreen();
			}
		}
	}

	/// <summary>
	/// The console is opened in secret (the options screen's eighth Volume+ at full volume): the scene's debug
	/// screen comes up with it, the town's or the dungeon's. From a debug screen itself (its Debug button) the console
	/// only opens.
	/// </summary>
	static void OpenDebugScreen()
	{
		ViewManager Views = ViewManager.Manager;
		if (Views == null)
		{
			return;
		}
		foreach (string Screen in new string[] { "TownDebug", "AdventureDebug" })
		{
			if (Views.HasView(Screen) && Views.CurrentView.ViewID != Screen)
			{
				Views.SetView(Screen);
				return;
			}
		}
	}

	public static void Log(string Line)
	{
		Lines.Add(Line);
		if (Lines.Count > MaxLines)
		{
			Lines.RemoveAt(0);
		}
		if (_IsOpen)
		{
			Refresh();
		}
	}

	static void Refresh()
	{
		if (!_IsOpen)
		{
			if (Text != null)
			{
				Object.Destroy(Text);
			}
			Text = null;
			return;
		}
		if (Text == null)
		{
			Camera UICamera = GameObject.Find("_UICamera").GetComponent<Camera>();
			Text = AssetManager.SmallFontInstance;
			Text.name = "_DebugConsole";
			Text.renderer.enabled = true;
			Text.GetComponent<exSpriteFont>().anchor = exPlane.Anchor.TopLeft;
			// Just in front of the camera, so every view is behind it.
			Text.transform.position = UICamera.transform.position + new Vector3(-UICamera.orthographicSize * UICamera.aspect, UICamera.orthographicSize, 1f);
		}
		Text.GetComponent<exSpriteFont>().text = string.Join("\n", Lines.ToArray());
		Text.GetComponent<exSpriteFont>().Commit();
	}
}
