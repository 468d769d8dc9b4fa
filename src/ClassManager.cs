/*
 * Loads class and ability definitions from an XML resource into static lookup tables, and keeps
 * each player's progress (class unlocks, levels, chosen abilities) in preferences through Rules.
 * Init must run before the other members: it rebuilds the tables, parses the classes element
 * through LoadClassesNode and LoadClass, and then grants the starting abilities. An ability is
 * owned either through a saved preference keyed by its ID or through an in-memory temporary grant.
 * Levels up to 4 map to fixed abilities keyed by the level number, while each higher level needs a
 * choice made in the PickClassAbility view.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using QualeVel;

/// <summary>
/// Abilities is keyed by ability ID, and AbilityIDs holds the same IDs in the order LoadClass read
/// them.
/// </summary>
public class ClassInfo
{	
	public string ID;
	public string Image;
	public string Building;
	public Dictionary<string, AbilityInfo> Abilities = new Dictionary<string, AbilityInfo>();
	public List<string> AbilityIDs = new List<string>();
	public string DisplayName;
}

public class AbilityInfo
{
	public string Parent;
	public string ID;
	public string Cost;
	public string Name;
	public string Stamina;
	public string Dungeon;
	public string AdventuringClass;
	public string Class;
	public string Icon;
	public string Description;
}

public static class ClassManager
{
	public static Dictionary<string, ClassInfo> Class = null;
	/// <summary>
	/// Keyed by an ability's Class attribute and filled only for abilities that have one, so a
	/// repeated Class value makes Add throw.
	/// </summary>
	public static Dictionary<string, AbilityInfo> AbilityByClass = null;
	public static Dictionary<string, AbilityInfo> AbilityByID = null;
	/// <summary>
	/// These grants live only in memory and are never written to preferences, and Init discards
	/// them.
	/// </summary>
	static Dictionary<string, bool> TempAbilities = new Dictionary<string, bool>();

	public static string GetRandomClass()
	{
		// Draws repeat until an unlocked class comes up, so at least one of these six classes must
		// already be unlocked for this to return.
		while(true)
		{
			int r = Rules.Random (1, 6);
			string newClass = "Farmer";
			if (r == 1)
				newClass = "Farmer";	
			if (r == 2)
					newClass = "Thief";	
			if (r == 3)
					newClass = "Archer";	
			if (r == 4)
					newClass = "Warrior";
			if (r == 5)
					newClass = "Vampire";
			if (r == 6)
					newClass = "Wizard";
			if (IsClassUnlocked(newClass))
			{
				return newClass;
			}
		}
	}

	public static void UnlockClass(string Class)
	{
		Rules.SetPrefInt("U_Class_"+Class, 1);
		Rules.FlushPrefs ();
	}

	public static bool IsClassUnlocked(string Class)
	{
		// Only the presence of the key is checked, so any stored value counts as unlocked.
		return Rules.HasPref ("U_Class_" + Class);
	}

	public static bool IsAbilityUnlocked(string ID)
	{
		// An ability without a Dungeon attribute is always available, and any other ability needs
		// that dungeon won with the class that defines it.
		if (string.IsNullOrEmpty(AbilityByID[ID].Dungeon))
			return true;
		return Rules.WonDungeonWithClass(AbilityByID[ID].Dungeon, AbilityByID[ID].AdventuringClass);
	}

	public static void SetClassLevel(string Class, int Level)
	{
		Rules.SetPrefInt(Class+"_Level", Level);
	}

	public static void SetSelectedAbility(string Class, int Level, string Selection)
	{
		Rules.SetPrefString(Class+"_Sel_"+Level, Selection);
	}

	public static AbilityInfo GetAbilityInfo(string _Class, int _Level, string _Version = "")
	{
		// Levels 1 to 4 ignore _Version and use the keys "1" to "4". Higher levels join the level
		// and the version, so level 5 with "b" looks up "5b" and gives null if no such key exists.
		if (_Level <= 4)
		{
			return ClassManager.Class[_Class].Abilities[_Level.ToString()];
		} else
		if (ClassManager.Class[_Class].Abilities.ContainsKey(_Level+_Version))
		{
			return ClassManager.Class[_Class].Abilities[_Level+_Version];
		} else
		{
			return null;
		}
	}

	public static string GetBuildingForClass(string ID)
	{
		return Class[ID].Building;
	}

	public static void UnsetAbility(string ID)
	{
		// This clears only the saved preference, so a temporary grant of the same ID still makes
		// HasAbility true.
		Rules.SetPrefInt(ID, 0);
	}

	public static void SetTemporaryAbility(string ID)
	{
		if (ID != null)
		{
			if (!TempAbilities.ContainsKey(ID))
			{
				TempAbilities.Add(ID, true);
			} 
		}
	}

	public static void SetAbility(string ID)
	{
		// Only the first grant has any effect, so a Lumber cost raises the class level once per
		// ability.
		if (Rules.GetPrefInt(ID, 0) == 0)
		{
			Rules.SetPrefInt(ID, 1);
			if (AbilityByID[ID].Cost.Contains("Lumber"))
			{
				IncrementClassLevel(AbilityByID[ID].AdventuringClass);
			}
		}
	}

	/// <summary>
	/// A temporary grant or one saved by SetAbility.
	/// </summary>
	public static bool HasAbility(string ID)
	{
		return TempAbilities.ContainsKey(ID) || Rules.GetPrefInt(ID, 0) != 0;
	}

	public static void IncrementClassLevel(string Class)
	{
		// A missing level is read as 0 here but as 1 by GetClassLevel, so the first increment
		// writes 1.
		Rules.SetPrefInt(Class+"_Level", Rules.GetPrefInt(Class+"_Level",0)+1);
	}

	public static int GetClassLevel(string Class)
	{
		return Rules.GetPrefInt(Class+"_Level",1);
	}

	public static int GetPurchasedAbilityUpgrades(string Ability)
	{
		int lvlNumber = 0;
		// Counts the owned abilities, temporary or saved, whose Parent equals the given ability
		// ID.
		foreach(string ID in AbilityByID.Keys)
		{
			if (AbilityByID[ID].Parent == Ability)
			{
				if (HasAbility(ID))
				{
					lvlNumber++;
				}
			}
		}
		return lvlNumber;
	}

	public static string GetSelectedAbility(string Class, int Level)
	{
		if (Rules.HasPref(Class+"_Sel_"+Level))
		{
			return Rules.GetPrefString(Class+"_Sel_"+Level);
		} else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Opens the picker for the first class level above 4 that has no saved selection, taking
	/// classes in dictionary order, and handles only one gap per call.
	/// </summary>
	public static void CheckUnselectedClassAbilities()
	{
		foreach(string ClassName in Class.Keys)
		{
			int curLvl = GetClassLevel(ClassName);
			if (curLvl > 4)
			{
				for(int l=5;l <= curLvl;l++)
				{
					if (GetSelectedAbility(ClassName, l) == string.Empty)
					{
						QualeVel.PickClassAbilityView.SelectedClass = ClassName;
						QualeVel.PickClassAbilityView.Level = l;
						QualeVel.ViewManager.Manager.SetView("PickClassAbility");
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// For example, level 3 becomes 4, and that level's fixed ability is granted with a message.
	/// From level 5 on, the player picks an ability instead.
	/// </summary>
	public static void LevelUpClass(string Class)
	{
		int lvl = GetClassLevel(Class);
		SetClassLevel(Class, lvl+1);
		lvl++;
		System.Text.StringBuilder Message = new System.Text.StringBuilder("Your "+Class+"s reach level "+lvl+"!\n\n");
		if (lvl <= 4)
		{
			Message.Append("You've unlocked "+ClassManager.Class[Class].Abilities[lvl.ToString()].Name+"\n\n");
			// The preference is written directly rather than through SetAbility, so a Lumber cost
			// here does not raise the level again.
			Rules.SetPrefInt(ClassManager.Class[Class].Abilities[lvl.ToString()].ID, 1);
			Message.Append(ClassManager.Class[Class].Abilities[lvl.ToString()].Description);
			ViewManager.Manager.ShowDialog(Message.ToString(), "Class Unlock");
		} else
		{
			PickClassAbilityView.SelectedClass = Class;
			PickClassAbilityView.Level = lvl;
			ViewManager.Manager.SetView("PickClassAbility");
		}
	}

	/// <summary>
	/// The starting grants come after parsing because SetAbility looks IDs up in AbilityByID.
	/// </summary>
	public static void Init()
	{
		Class = new Dictionary<string, ClassInfo>();
		AbilityByClass = new Dictionary<string, AbilityInfo>();
		AbilityByID = new Dictionary<string, AbilityInfo>();
		TempAbilities = new Dictionary<string, bool>();
	
		TextAsset Asset = Resources.Load("Data/Classes") as TextAsset;
	
		if (Asset == null)
		{
			Debug.LogError("Could not load Classes.xml...");
		}
		XmlReader Reader = XmlReader.Create(new StringReader(Asset.text));
	
		// Skips nodes until the classes element, and LoadClassesNode then reads the rest of the
		// stream.
		while(Reader.Read())
		{
			if (Reader.Name == "classes")
			{
				LoadClassesNode(Reader);
			}
		}

		// Starting unlocks
		SetAbility("UA_F_Hok");
		SetAbility("UA_T_Hid");
		SetAbility("UA_A_FA");
		SetAbility("UA_W_CH");
		SetAbility("UA_WZ_MM");
		SetAbility("UA_V_CS");
	}

	private static void LoadClassesNode(XmlReader Reader)
	{
		while(Reader.Read())
		{
			if (Reader.Name == "class")
			{
				ClassInfo Info = LoadClass(Reader);
				// A repeated class ID makes Add throw.
				Class.Add(Info.ID, Info);
			}
		}
	}

	public static ClassInfo LoadClass(XmlReader Reader)
	{
		ClassInfo Info = new ClassInfo();

		Info.ID = Reader.GetAttribute("ID");
		Info.Image = Reader.GetAttribute("Image");
		Info.Building = Reader.GetAttribute("Building");
		Info.DisplayName = Reader.GetAttribute ("DisplayName");

		// A self-closing class element has no abilities to read.
		if ((Reader.NodeType == XmlNodeType.EndElement) || (Reader.IsEmptyElement))
		{
			return Info;
		}

		while(Reader.Read())
		{
			if ((Reader.Name == "ability") && (Reader.NodeType != XmlNodeType.EndElement))
			{
				AbilityInfo Ability = new AbilityInfo();
				Ability.Parent = Reader.GetAttribute("Parent");
				Ability.Cost = Reader.GetAttribute("Cost");
				Ability.ID = Reader.GetAttribute("ID");
				Ability.Name = Reader.GetAttribute("Name");
				Ability.Class = Reader.GetAttribute("Class");
				Ability.Icon = Reader.GetAttribute("Icon");
				Ability.Dungeon = Reader.GetAttribute("Dungeon");
				Ability.Stamina = Reader.GetAttribute("Stamina");
				Ability.AdventuringClass = Info.ID;
				// The description is the value of the node right after the ability's start tag,
				// which is its text when the element holds plain text.
				Reader.Read();
				Ability.Description = Reader.Value;
				try
				{
					Info.Abilities.Add(Ability.ID, Ability);
					Info.AbilityIDs.Add(Ability.ID);
				} catch (System.Exception ex)
				{
					Debug.Log (Ability.ID);
					throw ex;
				}
				if (!string.IsNullOrEmpty(Ability.Class))
					AbilityByClass.Add(Ability.Class, Ability);
				if (Ability.ID != null)
					AbilityByID.Add(Ability.ID, Ability);
			}

			// Returns at the closing class tag so that the caller's loop continues with the next
			// class.
			if ((Reader.NodeType == XmlNodeType.EndElement) && (Reader.Name == "class"))
			{
				return Info;
			}
		}
		return Info;
	}
}
