/*
 * Loads villagers' chat sayings from the Data/VillagerChat XML resource on first use of
 * VillagerChat and hands out a random saying for each villager blueprint. Each villager element
 * becomes an entry keyed by its ID attribute, and each saying element's text becomes one
 * VillagerChatSaying. The loader fills only Text, so Variable and Reward stay null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using Random=System.Random;

public class VillagerChatSaying
{
	public string Variable;
	public string Reward;
	/// <summary>
	/// A saying keeps this text unless the loader overwrites it.
	/// </summary>
	public string Text = "\"I feel more civilized already.\"";
	public VillagerChatSaying()
	{
	}
}
public class VillagerChatEntry
{
	public string ID;
	public List<VillagerChatSaying> Sayings = new List<VillagerChatSaying>();
	public VillagerChatEntry()
	{
	}
}

public static class VillagerChatManager
{
	public static Dictionary<string, VillagerChatEntry> _VillagerChat;
	/// <summary>
	/// The dictionary is loaded on first read; calling Init directly rebuilds it.
	/// </summary>
	public static Dictionary<string, VillagerChatEntry> VillagerChat
	{
		get
		{
			if (_VillagerChat == null)
			{
				Init();
			}
			return _VillagerChat;
		}
	}

	public static void Init()
	{
		_VillagerChat = new Dictionary<string, VillagerChatEntry>();
		TextAsset Asset = Resources.Load("Data/VillagerChat") as TextAsset;
		if (Asset == null)
		{
			Debug.LogError("Could not load VillagerChat.xml...");
		}
		XmlReader Reader = XmlReader.Create(new StringReader(Asset.text));
		while (Reader.Read())
		{
			if (Reader.Name == "villagerchats")
			{
				LoadVillagerChatsNode(Reader);
			}
		}
	}

	public static VillagerChatSaying GetSaying(string Blueprint)
	{
		if (VillagerChat.ContainsKey(Blueprint) && VillagerChat[Blueprint].Sayings.Count > 0)
		{
			// The index comes from Rules.Random(0, Count-1); with three sayings, the bounds are 0
			// and 2.
			return VillagerChat[Blueprint].Sayings[Rules.Random(0, VillagerChat[Blueprint].Sayings.Count-1)];
		}
		// Unknown blueprints, and villagers with no sayings, get a fresh saying holding the default text.
		return new VillagerChatSaying();
	}

	static void LoadVillagerChatsNode(XmlReader Reader)
	{
		while(Reader.Read())
		{
			// End tags are skipped so that a closing villager tag does not start a new entry. A
			// repeated ID makes Add throw.
			if (Reader.Name == "villager" && Reader.NodeType != XmlNodeType.EndElement)
			{
				VillagerChatEntry NewVillager = LoadVillager(Reader);
				_VillagerChat.Add(NewVillager.ID, NewVillager);
			}
		}
	}
	public static VillagerChatEntry LoadVillager(XmlReader Reader)
	{
		VillagerChatEntry NewVillager = new VillagerChatEntry();
		NewVillager.ID = Reader.GetAttribute("ID");
		if (Reader.NodeType == XmlNodeType.EndElement || Reader.IsEmptyElement)
		{
			return NewVillager;
		}
		while (Reader.Read())
		{
			if (Reader.Name == "saying" && Reader.NodeType != XmlNodeType.EndElement)
			{
				VillagerChatSaying CurrentSaying = new VillagerChatSaying();
				// Moves onto the saying's text node so that its Value becomes the text.
				Reader.Read();
				CurrentSaying.Text = Reader.Value;
				NewVillager.Sayings.Add(CurrentSaying);
			}
			if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name == "villager")
			{
				return NewVillager;
			}
		}
		return NewVillager;
	}

}
