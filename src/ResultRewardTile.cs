using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// One line of the dungeon results on a framed tile: an award ("Award:" + award), an item found ("Item:" +
	/// message), the jewels won ("Jewel") or the gold collected ("Gold"). Its Height fits its text once created.
	/// </summary>
	public class ResultRewardTile : ViewControl
	{
		string Reward;

		public ResultRewardTile(ViewControlAnchor _Anchor, string _Reward, Vector3 _Offset)
		{
			Anchor = _Anchor;
			Reward = _Reward;
			Offset = _Offset;
			Width = 600;
		}

		public override void Create()
		{
			AdventureController C = AdventureController.Controller;
			string Icon = "BaseAtlas1,Blank";
			string Line = Reward.Substring(Reward.IndexOf(':') + 1);
			if (Reward == "Gold")
			{
				Icon = "TownUIAtlas1,icon_coin";
				Line = "Gold: " + (C.GoldCollected + C.RewardGoldCollected);
			}
			else if (Reward == "Jewel")
			{
				Icon = "TownUIAtlas1,icon_diamond";
				Line = "Jewels: " + C.JewelsCollected;
				foreach (AdventureController.CollectionEntry Entry in C.JewelEntries)
				{
					Line += "\n" + Entry.Message;
				}
			}
			else if (Reward.StartsWith("Award:"))
			{
				Line = AwardText(Line);
			}

			AddChild("Icon", new ViewImage(Icon, ViewControlAnchor.MidLeft, new Vector3(20, 0, -1)));
			AddChild("Text", new ViewLabel(Line, ViewLabelSize.Medium, ViewControlAnchor.MidLeft, new Vector3(100, 0, -1)));
			Height = this["Text"].Height + 40;

			AddElement("Image", AssetManager.NewBorder("Prefabs/ResultRewardTile"), false);
			Elements["Image"].GetComponent<exSpriteBorder>().width = Width;
			Elements["Image"].GetComponent<exSpriteBorder>().height = Height;
		}

		/// <summary>
		/// An award as the achievements give it: "S:ability" a skill, "I:item" an item, "M:villager" a villager,
		/// "B:building" a building; anything else is shown as it is.
		/// </summary>
		static string AwardText(string Award)
		{
			string What = Award.Substring(Award.IndexOf(':') + 1);
			if (Award.StartsWith("S:"))
			{
				return "New skill: " + ClassManager.AbilityByID[What].Name;
			}
			if (Award.StartsWith("I:"))
			{
				return "New item: " + ActorFactory.Factory.Blueprints[What].GetTag("DisplayName", What);
			}
			if (Award.StartsWith("M:"))
			{
				return "New villager: " + ActorFactory.Factory.Blueprints[What].GetTag("DisplayName", What);
			}
			if (Award.StartsWith("B:"))
			{
				return "New building: " + What;
			}
			return Award;
		}
	}
}
