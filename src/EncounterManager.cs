/*
 * Loads named encounter definitions from the Data/Encounters XML resource into a static dictionary
 * and expands them into lists of strings. Init must run first: it creates the dictionary and fills
 * it once. Each loader reads its element's attributes, then reads nodes until its own end tag, so
 * the caller's loop resumes just past the child. Groups can hold objects, tables and further
 * groups to any depth by recursion.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace QualeVel {

	public class EncounterManager {

		// Database of all Encounters
		public static Dictionary<string, EncounterInfo> Encounters;

		/// <summary>
		/// Every string produced by the expansion is a candidate, not every item, so an item
		/// yielding three strings fills three slots in the list.
		/// </summary>
		public static string RollOneFrom(string EncounterName)
		{
			List<string> Items = EncounterManager.Generate(EncounterName);
			return Items[Rules.Random(0, Items.Count - 1)];
		}

		/// <summary>
		/// The Dictionary indexer throws KeyNotFoundException for an unknown name; item results are
		/// appended in load order.
		/// </summary>
		public static List<string> Generate(string EncounterName)
		{
			var Enc = Encounters[EncounterName];
			List<string> Items = new List<string>();
			foreach(var I in Enc.Items) {
				Items.AddRange( I.Generate() );
			}
			return Items;
		}

		public static List<string> Generate(EncounterInfo Encounter)
		{
			List<string> Items = new List<string>();
			foreach(var I in Encounter.Items) {
				Items.AddRange( I.Generate() );
			}
			return Items;
		}

		/// <summary>
		/// The null check is on the dictionary itself, so a second call never reloads the data.
		/// </summary>
		public static void Init()
		{
			// Already initialized? Bail!
			if (Encounters != null) {
				return;
			}

			// Initialize Encounter Database
			Encounters = new Dictionary<string, EncounterInfo>();

			// Load it from XMLs
			LoadEncounters();
		}

		static void LoadEncounters()
		{
			// Open file..
			TextAsset TA = Resources.Load("Data/Encounters") as TextAsset;
			// A missing resource is logged and leaves the dictionary empty instead of throwing.
			if (TA == null) {
				Debug.LogError("Could not load Encounters.xml...");
				return;
			}

			// Create XML reader..
			XmlReader reader = XmlReader.Create(new StringReader(TA.text));

			// Parse XML file
			while(reader.Read()) {

				// Encounter entry
				if (reader.Name == "encounter") {
					EncounterInfo EI = EncounterManager.LoadEncounter(reader);
					// A later encounter with the same Name replaces the earlier one, where Add
					// alone would throw.
					if (EncounterManager.Encounters.ContainsKey(EI.Name)) {
						EncounterManager.Encounters[EI.Name] = EI;
					} else {
						EncounterManager.Encounters.Add(EI.Name, EI);
					}
					continue;
				}
			}
		}

		static EncounterInfo LoadEncounter(XmlReader Reader)
		{
			EncounterInfo EI = new EncounterInfo();
			EI.Name = Reader.GetAttribute("Name");
			// A self-closing element has no children; reading on here would consume the next
			// sibling's nodes.
			if (Reader.NodeType == XmlNodeType.EndElement || Reader.IsEmptyElement) {
				return EI;
			}
			// Parse entries under "encounter"
			while (Reader.Read()) {
				// Entering "object" node
				if (Reader.Name == "object" && Reader.NodeType != XmlNodeType.EndElement) {
					// The child loader leaves the reader on the child's end tag, so this loop's
					// next Read moves past it.
					EncounterObject InvObj = EncounterManager.LoadEncounterObject(Reader);
					// A failed add is only logged; the child is dropped and parsing continues.
					try {
						EI.Items.Add(InvObj);
					} catch {
						Debug.Log("Bad EncounterObject at " + Reader.ReadState.ToString());
					}
					continue;
				}
				
				// Entering "table" node
				if (Reader.Name == "table" && Reader.NodeType != XmlNodeType.EndElement) {
					EncounterTable EntryTable = EncounterManager.LoadEncounterTable(Reader);
					try {
						EI.Items.Add(EntryTable);
					} catch {
						Debug.Log("Bad EncounterTable at " + Reader.ReadState.ToString());
					}
					continue;
				}
			
				// Entering "group" node
				if (Reader.Name == "group" && Reader.NodeType != XmlNodeType.EndElement) {
					EncounterGroup Group = EncounterManager.LoadEncounterGroup(Reader);
					try {
						EI.Items.Add(Group);
					} catch {
						Debug.Log("Bad EncounterTable at " + Reader.ReadState.ToString());
					}
					continue;
				}
				// Leaving "encounter" node
				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name == "encounter") {
					// Other nodes, such as whitespace or comments, match no branch and are
					// skipped.
					return EI;
				}			
			}
			
			// Reached only if input ends before the end tag; the partly filled result is still
			// returned.
			return EI;
		}

		static EncounterGroup LoadEncounterGroup(XmlReader Reader)
		{
			EncounterGroup EG = new EncounterGroup();
			EG.Name = Reader.GetAttribute("Name");
			EG.Style = Reader.GetAttribute("Style");
			// Chance and Number stay raw strings; any meaning is left to the item's Generate.
			EG.Chance = Reader.GetAttribute("Chance");
			EG.Number = Reader.GetAttribute("Number");
			// Weight keeps its default unless the attribute is present and non-empty; for example
			// "5" becomes 5.
			if ( String.IsNullOrEmpty(Reader.GetAttribute("Weight")) == false) {
				EG.Weight = Convert.ToInt32(Reader.GetAttribute("Weight"));
			}
			if (Reader.NodeType == XmlNodeType.EndElement || Reader.IsEmptyElement) {
				return EG;
			}
			// Parse entries under "group"
			while (Reader.Read()) {
				// Entering "object" node
				if (Reader.Name == "object" && Reader.NodeType != XmlNodeType.EndElement) {
					EncounterObject InvObj = EncounterManager.LoadEncounterObject(Reader);
					try {
						EG.Items.Add(InvObj);
					} catch {
						Debug.Log("Bad EncounterObject at " + Reader.ReadState.ToString());
					}
					continue;
				}
				// Entering "table" node
				if (Reader.Name == "table" && Reader.NodeType != XmlNodeType.EndElement) {
					EncounterTable EntryTable = EncounterManager.LoadEncounterTable(Reader);
					try {
						EG.Items.Add(EntryTable);
					} catch {
						Debug.Log("Bad EncounterTable at " + Reader.ReadState.ToString());
					}
					continue;
				}
			
				// Entering "group" node
				if (Reader.Name == "group" && Reader.NodeType != XmlNodeType.EndElement) {
					// The inner call consumes its own end tag, so this loop only stops at its own
					// group's end tag.
					EncounterGroup InnerGroup = EncounterManager.LoadEncounterGroup(Reader);
					try {
						EG.Items.Add(InnerGroup);
					} catch (Exception E) {
						Debug.Log("Bad EncounterTable at " + Reader.ReadState.ToString() + " due to " + E.ToString());
					}
					continue;
				}
				
				// Leaving "group" node
				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name == "group") {
					return EG;
				}			
			}
			
			return EG;
		}

		static EncounterObject LoadEncounterObject(XmlReader Reader)
		{
			EncounterObject EO = new EncounterObject();
			EO.Name = Reader.GetAttribute("Name");
			EO.Blueprint = Reader.GetAttribute("Blueprint");
			EO.Number = Reader.GetAttribute("Number");
			EO.Chance = Reader.GetAttribute("Chance");
			if ( String.IsNullOrEmpty(Reader.GetAttribute("Weight")) == false) {
				EO.Weight = Convert.ToInt32(Reader.GetAttribute("Weight"));
			}
			// Skip empty and selfclosed entries..
			if (Reader.NodeType == XmlNodeType.EndElement || Reader.IsEmptyElement) {
				return EO;
			}

			// Object content is not parsed; nodes up to the end tag are read and discarded.
			while (Reader.Read()) {
				// Leaving "object" node
				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name == "object") {
					return EO;
				}			
			}
			return EO;
		}

		static EncounterTable LoadEncounterTable(XmlReader Reader)
		{
			EncounterTable ET = new EncounterTable();
			ET.Name = Reader.GetAttribute("Name");
			ET.Number = Reader.GetAttribute("Number");
			ET.Chance = Reader.GetAttribute("Chance");
			if ( String.IsNullOrEmpty(Reader.GetAttribute("Weight")) == false) {
				ET.Weight = Convert.ToInt32(Reader.GetAttribute("Weight"));
			}
			// Skip empty and selfclosed entries..
			if (Reader.NodeType == XmlNodeType.EndElement || Reader.IsEmptyElement) {
				return ET;
			}

			// Table content is skipped the same way.
			while (Reader.Read()) {
				// Leaving "table" node
				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name == "table") {
					return ET;
				}			
			}
			return ET;
		}
	}
}
