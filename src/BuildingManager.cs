using System.Collections.Generic;
using UnityEngine;

public class BuildingInfo
{
	public string ID;
	public string Image;
	public string Class;
	public string DisplayName;
	/// <summary>
	/// Abilities are keyed per building; Level is held as a string.
	/// </summary>
	public Dictionary<string, BuildingAbilityInfo> Abilities = new Dictionary<string, BuildingAbilityInfo>();
}
public class BuildingAbilityInfo
{
	public string Level;
	public string Name;
	public string Icon;
	public string Description;
}
