using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The story dialogues by ID, loaded from Resources Data/Dialogs on first access.
	/// </summary>
	public class DialogFactory
	{
		private static DialogFactory _Factory;
		public static DialogFactory Factory
		{
			get
			{
				if (_Factory == null)
				{
					_Factory = new DialogFactory();
					_Factory.Load();
				}
				return _Factory;
			}
		}

		public Dictionary<string, DialogBlueprint> Dialogs = new Dictionary<string, DialogBlueprint>();

		/// <summary>Resources Data/Name as an XML document (the loaders of the quests and achievements use it too).</summary>
		public static XmlDocument LoadData(string Name)
		{
			TextAsset Asset = Resources.Load("Data/" + Name) as TextAsset;
			if (Asset == null)
			{
				Debug.LogError("Could not load " + Name + ".xml...");
			}
			XmlDocument Doc = new XmlDocument();
			Doc.LoadXml(Asset.text);
			return Doc;
		}

		private void Load()
		{
			XmlDocument Doc = LoadData("Dialogs");

			foreach (XmlElement DialogNode in Doc.DocumentElement.GetElementsByTagName("dialog"))
			{
				DialogBlueprint Dialog = new DialogBlueprint();
				Dialog.nobackground = DialogNode.GetAttribute("nobackground") == "true";
				foreach (XmlElement StageNode in DialogNode.GetElementsByTagName("stage"))
				{
					ChatStage Stage = new ChatStage();
					Stage.Text = StageNode.InnerText;
					Stage.Speaker = StageNode.GetAttribute("Speaker");
					Stage.DisplayName = StageNode.GetAttribute("DisplayName");
					Stage.Emote = StageNode.GetAttribute("Emote");
					Stage.Music = StageNode.GetAttribute("Music");
					Stage.GiveQuest.AddRange(List(StageNode.GetAttribute("GiveQuest")));
					Stage.CompleteQuest.AddRange(List(StageNode.GetAttribute("CompleteQuest")));
					foreach (string Jewels in List(StageNode.GetAttribute("GiveJewel")))
					{
						Stage.GiveJewel.Add(Convert.ToInt32(Jewels));
					}
					Dialog.Chat.Add(Stage);
				}
				Dialogs.Add(DialogNode.GetAttribute("ID"), Dialog);
			}
		}

		/// <summary>
		/// A comma-separated attribute as its entries; an absent attribute gives none.
		/// </summary>
		private static string[] List(string Value)
		{
			return Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
