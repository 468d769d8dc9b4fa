/*
 * Loads building definitions and their per-level abilities from the Data/Buildings XML resource
 * into the static Building dictionary. It keeps each building's unlock flag, level and chosen
 * ability in preferences through Rules. Init must run before GetAbilityInfo, which reads that
 * dictionary; the level and unlock methods use preference keys alone. GetBuildingMaxLevel reads
 * tags from the actor factory's blueprints, and SetBuildingLevel refreshes the overlays of the
 * matching town actor.
 */
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attributes of one building element; Abilities is keyed by each ability's Level attribute text,
/// which GetAbilityInfo looks up as the bare level number or the number followed by a version.
/// </summary>
public class BuildingInfo
{
	public string ID;
	public string Image;
	public string Class;
	public string DisplayName;
	public Dictionary<string, BuildingAbilityInfo> Abilities = new Dictionary<string, BuildingAbilityInfo>();
}
public class BuildingAbilityInfo
{
	public string Level;
	public string Name;
	public string Icon;
	public string Description;
}


public static class BuildingManager
{
	/// <summary>
	/// Filled by Init and keyed by each building's ID attribute; it stays null until Init runs.
	/// </summary>
	public static Dictionary<string, BuildingInfo> Building;

	/// <summary>
	/// A building with no stored preference counts as level 1.
	/// </summary>
	public static int GetBuildingLevel(string Building)
	{
		return Rules.GetPrefInt("Level_"+Building, 1);
	}

	public static void UnlockBuilding(string Class)
	{
		Rules.SetPrefInt("U_Building_"+Class, 1);
		Rules.FlushPrefs();
	}	
	
	/// <summary>
	/// Only the key's presence is tested, so any stored value counts as unlocked.
	/// </summary>
	public static bool IsBuildingUnlocked(string Class)
	{
		return Rules.HasPref("U_Building_"+Class);
	}		
	
	/// <summary>
	/// The result is the highest i in 1..10 whose blueprint carries tag UpgradeOverlay{i}, plus
	/// one: tags 1 and 2 give 3, and no tags give 1.
	/// </summary>
	public static int GetBuildingMaxLevel(string Building)
	{
		int MaxLevel = 1;
		for(int i=1;i<=10;i++)
		{
			if (QualeVel.ActorFactory.Factory.Blueprints[Building].HasTag("UpgradeOverlay"+i))
			{
				MaxLevel = i+1;
			}
		}
		return MaxLevel;
	}

	public static void SetBuildingLevel(string Building, int Level)
	{
		// The level is stored before the town lookup, so it persists even when no actor is found
		// and no overlays are refreshed.
		Rules.SetPrefInt("Level_"+Building, Level);

		QualeVel.Actor A = TownController.Instance.FindBuilding(Building);
		if (A == null)
		{
			Debug.LogError("Couldn't find "+Building);
			return;
		}
		QualeVel.Parts.Building B = A.GetPart<QualeVel.Parts.Building>();
		if (B != null)
		{
			B.UpdateOverlays(true);
		}
	}

	public static void SetSelectedAbility(string Building, int Level, string Selection)
	{
		Rules.SetPrefString(Building+"_Sel_"+Level, Selection);
	}

	/// <summary>
	/// Levels 1 and 2 ignore _Version and use the plain number as the key. Higher levels append it,
	/// so level 3 with version "B" looks up "3B", and a missing key gives null.
	/// </summary>
	public static BuildingAbilityInfo GetAbilityInfo(string _Building, int _Level, string _Version = "")
	{
		if (_Level <= 2)
		{
			return Building[_Building].Abilities[_Level.ToString()];
		} else
		if (Building[_Building].Abilities.ContainsKey(_Level+_Version))
		{
			return Building[_Building].Abilities[_Level+_Version];
		} else
		{
			return null;
		}
	}

	/// <summary>
	/// Levels up to 2 always report "AB". Higher levels return the choice stored by
	/// SetSelectedAbility, or an empty string when none was made.
	/// </summary>
	public static string GetSelectedAbility(string Building, int Level)
	{
		if (Level <= 2)
		{
			return "AB";
		} else
		if (Rules.HasPref(Building+"_Sel_"+Level))
		{
			return Rules.GetPrefString(Building+"_Sel_"+Level);
		} else
		{
			return string.Empty;
		}
	}

	public static void CheckUnselectedBuildingAbilities()
	{

	}

	/// <summary>
	/// Adds one to the stored level; SetBuildingLevel then saves it and refreshes the overlays.
	/// </summary>
	public static void LevelUpBuilding(string Building)
	{
		int lvl = GetBuildingLevel(Building);
		SetBuildingLevel(Building, lvl+1);
	}

	public static void Init()
	{
		// Replaces any earlier dictionary, so a second call reloads from scratch.
		Building = new Dictionary<string, BuildingInfo>();
		TextAsset Asset = Resources.Load("Data/Buildings") as TextAsset;
		if (Asset == null)
		{
			Debug.LogError("Could not load Buildings.xml...");
		}
		XmlReader Reader = XmlReader.Create(new StringReader(Asset.text));
	
		// Looks for the buildings element; LoadBuildingsNode then reads on to the end of the
		// document.
		while(Reader.Read())
		{
			if (Reader.Name == "buildings")
			{
				LoadBuildingsNode(Reader);
			}
		}
	}

	private static void LoadBuildingsNode(XmlReader Reader)
	{
		while(Reader.Read())
		{
			if (Reader.Name == "building")
			{
				BuildingInfo Info = LoadBuilding(Reader);
				// A repeated ID makes Dictionary.Add throw.
				Building.Add(Info.ID, Info);
			}
		}
	}

	public static BuildingInfo LoadBuilding(XmlReader Reader)
	{
		BuildingInfo Info = new BuildingInfo();

		Info.ID = Reader.GetAttribute("ID");
		Info.Image = Reader.GetAttribute("Image");
		Info.Class = Reader.GetAttribute ("Class");
		Info.DisplayName = Reader.GetAttribute ("DisplayName");

		// A self-closing building has no abilities, so the reader is left where it is.
		if ((Reader.NodeType == XmlNodeType.EndElement) || (Reader.IsEmptyElement))
		{
			return Info;
		}

		while(Reader.Read())
		{
			if ((Reader.Name == "ability") && (Reader.NodeType != XmlNodeType.EndElement))
			{
				BuildingAbilityInfo Ability = new BuildingAbilityInfo();
				Ability.Level = Reader.GetAttribute ("Level");
				Ability.Name = Reader.GetAttribute("Name");
				Ability.Icon = Reader.GetAttribute("Icon");
				// Steps onto the ability's text node so that its Value becomes the description.
				Reader.Read();
				Ability.Description = Reader.Value;
				// A repeated Level within one building makes Add throw.
				Info.Abilities.Add(Ability.Level, Ability);
			}

			// Stops on the closing building tag so the caller resumes after this building.
			if ((Reader.NodeType == XmlNodeType.EndElement) && (Reader.Name == "building"))
			{
				return Info;
			}
		}
		return Info;
	}
}
