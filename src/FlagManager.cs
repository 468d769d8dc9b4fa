/*
 * Stores named boolean flags in one static dictionary, with a default returned for unknown names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class FlagManager {

	public static Dictionary<string, bool> Flags = new Dictionary<string, bool>();

	/// <summary>
	/// Replaces the dictionary, discarding every flag set before.
	/// </summary>
	public static void Init()
	{
		FlagManager.Flags = new Dictionary<string, bool>();
	}
	
	public static bool GetFlag(String ID, bool Default = false)
	{
		bool result;
		if ( FlagManager.Flags.TryGetValue(ID, out result) ) {
			return result;
		}
		return Default;
	}
	
	/// <summary>
	/// Stores false instead of removing the flag, so GetFlag(ID, true) then returns false.
	/// </summary>
	public static void UnsetFlag(String ID)
	{
		FlagManager.SetFlag(ID, false);
	}
	
	public static void SetFlag(String ID, bool Value = true)
	{
		if ( FlagManager.Flags.ContainsKey(ID) == true) {
			FlagManager.Flags[ID] = Value;
		} else {
			FlagManager.Flags.Add(ID, Value);
		}
	}
}
