using UnityEngine;

/// <summary>
/// The game's named inputs over the key-binding kit: each has a primary and a secondary key, which the player can
/// remap (the kit keeps them in the prefs). A gamepad counts only while the "DisableController" pref is off.
/// </summary>
public static class InputManager
{
	/// <summary>
	/// Name, primary key, secondary key. The order is the order of the rows on the Bindings screen.
	/// </summary>
	static readonly string[,] Defaults = new string[,]
	{
		{ "North", "UpArrow", "W" },
		{ "South", "DownArrow", "S" },
		{ "East", "RightArrow", "D" },
		{ "West", "LeftArrow", "A" },
		{ "Wait", "Period", "Keypad5" },
		{ "Accept", "Return", "Space" },
		{ "Back", "Escape", "Backspace" },
		{ "Select Melee", "Alpha1", "" },
		{ "Ability 1", "Alpha2", "" },
		{ "Ability 2", "Alpha3", "" },
		{ "Ability 3", "Alpha4", "" },
		{ "Ability 4", "Alpha5", "" },
		{ "Use", "U", "" },
		{ "Keep", "K", "" },
		{ "Cash", "C", "" },
		{ "Pan North", "Keypad8", "" },
		{ "Pan South", "Keypad2", "" },
		{ "Pan West", "Keypad4", "" },
		{ "Pan East", "Keypad6", "" },
		{ "LeftTrigger(H)", "JoystickButton4", "" },
		{ "RightTrigger(H)", "JoystickButton5", "" },
	};

	/// <summary>
	/// No gamepad is ever found by this build's input layer.
	/// </summary>
	static bool bJoystickFound = false;

	static InputManager()
	{
		Init();
	}

	/// <summary>
	/// Defines every input with its default keys; a binding the player saved wins, and inputs already defined
	/// are left alone, so calling it again does nothing.
	/// </summary>
	public static void Init()
	{
		for (int i = 0; i <= Defaults.GetUpperBound(0); i++)
		{
			cInput.SetKey(Defaults[i, 0], Defaults[i, 1], Defaults[i, 2]);
		}
	}

	public static bool ControllerConnected
	{
		get
		{
			return bJoystickFound && Rules.GetPrefInt("DisableController", 0) == 0;
		}
	}

	/// <summary>Held down.</summary>
	public static bool GetInput(string Name)
	{
		return cInput.GetKey(Name);
	}

	/// <summary>Pressed this frame.</summary>
	public static bool GetInputDown(string Name)
	{
		return cInput.GetKeyDown(Name);
	}

	public static bool GetKeyDown(KeyCode Key)
	{
		return Input.GetKeyDown(Key);
	}

	/// <summary>
	/// The gamepad button glyph ("Atlas,Sprite") of the input, or null without a gamepad or a button bound to it.
	/// </summary>
	public static string GetControllerSpriteForInput(string Name)
	{
		if (!ControllerConnected)
		{
			return null;
		}
		for (int i = 0; i < cInput.length; i++)
		{
			if (cInput.GetText(i, 0) != Name)
			{
				continue;
			}
			for (int Column = 1; Column <= 2; Column++)
			{
				string Key = cInput.GetText(i, Column);
				if (Key.StartsWith("JoystickButton"))
				{
					return "ControllerAtlas1,button_" + Key.Substring("JoystickButton".Length);
				}
			}
		}
		return null;
	}
}
