/*
 * Reads the dungeon data once, on first use of Factory, going through the XML element by element.
 * Each dungeon element starts a new blueprint that is stored at once. The row and key elements
 * after it fill in that blueprint's layout and legend, so their order in the file matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The dungeon blueprints, loaded from Data/Dungeons on first use, by full dungeon ID: a
	/// "dungeon" element each, with the "row" and "key" elements of a scripted one after it.
	/// </summary>
	public class DungeonFactory
	{
		static DungeonFactory _Factory;

		public Dictionary<string, DungeonBlueprint> Dungeons = new Dictionary<string, DungeonBlueprint>();

		public static DungeonFactory Factory
		{
			get
			{
				if (_Factory == null)
				{
					_Factory = new DungeonFactory();
					// Load runs before the getter returns, so callers see a filled table unless
					// the asset is missing.
					_Factory.Load();
				}
				return _Factory;
			}
		}

		void Load()
		{
			TextAsset TA = Resources.Load("Data/Dungeons") as TextAsset;
			if (TA == null)
			{
				Debug.LogError("Could not load Dungeons.xml...");
				// Dungeons stays empty, and since the factory is already cached, Load is not tried
				// again.
				return;
			}
			XmlReader Reader = XmlReader.Create(new StringReader(TA.text));
			DungeonBlueprint D = null;
			while (Reader.Read())
			{
				if (Reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				// A scripted dungeon's rows and legend follow it.
				if (Reader.Name == "row")
				{
					D.Layout.Add(Reader.GetAttribute("Cells"));
				}
				if (Reader.Name == "key")
				{
					// Only the first character of Char is the legend code; a repeated code
					// replaces the earlier blueprint.
					char Code = Reader.GetAttribute("Char")[0];
					D.Legend[Code] = Reader.GetAttribute("Blueprint");
					if (Reader.GetAttribute("Field") != null)
					{
						D.Fields[Code] = Reader.GetAttribute("Field");
					}
				}
				if (Reader.Name == "dungeon")
				{
					D = new DungeonBlueprint();
					D.Name = Reader.GetAttribute("Name");
					D.Title = Reader.GetAttribute("Title");
					// An absent numeric attribute reads as null, which Convert.ToInt32 turns into
					// 0.
					D.Levels = Convert.ToInt32(Reader.GetAttribute("Levels"));
					D.Width = Convert.ToInt32(Reader.GetAttribute("Width"));
					D.Height = Convert.ToInt32(Reader.GetAttribute("Height"));
					D.Wall = Convert.ToInt32(Reader.GetAttribute("Wall"));
					D.FloorImage = Reader.GetAttribute("FloorImage");
					D.Builders = Reader.GetAttribute("Builders") ?? string.Empty;
					D.Monsters = Reader.GetAttribute("Monsters");
					D.Features = Reader.GetAttribute("Features");
					D.Boss = Reader.GetAttribute("Boss");
					D.LootTier = Convert.ToInt32(Reader.GetAttribute("LootTier"));
					D.WinJewel = new DiceString(Reader.GetAttribute("WinJewel"));
					D.PlayerPart = Reader.GetAttribute("PlayerPart");
					// A repeated Name replaces the earlier blueprint instead of throwing.
					Dungeons[D.Name] = D;
				}
			}
		}
	}
}
