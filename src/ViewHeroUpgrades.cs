using System.IO;
using System.Xml;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The hero upgrades (Data/HeroUpgrades: ID, Name, Icon, Text for each): a tile
	/// (BuyHeroUpgradeControl) for each, five levels bought one at a time for gold at the prices
	/// in BuyHeroUpgradeControl.Costs.
	/// </summary>
	class ViewHeroUpgrades : TownMenuView
	{
		public const int MaxLevel = 5;

		public override void CreateControls()
		{
			AddFrame("Hero Upgrades");

			float y = -100;
			XmlReader Reader = XmlReader.Create(new StringReader((Resources.Load("Data/HeroUpgrades") as TextAsset).text));
			while (Reader.Read())
			{
				if (Reader.NodeType == XmlNodeType.Element && Reader.Name == "upgrade")
				{
					ViewControl Tile = AddControl("Upgrade:" + Reader.GetAttribute("ID"), new BuyHeroUpgradeControl(Reader.GetAttribute("Name"), Reader.GetAttribute("Text"), Reader.GetAttribute("Icon"), Reader.GetAttribute("ID"), ViewControlAnchor.TopLeft, new Vector3(120, y, 0)));
					y -= Tile.Height + 20;
				}
			}
		}

		public override void EnterView()
		{
			Recreate();
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("BuyUpgradeClicked:"))
			{
				string ID = Command.Split(':')[1];
				int Level = Rules.GetUpgradeLevel(ID);
				// A full upgrade has nothing more to buy.
				if (Level >= MaxLevel)
				{
					return true;
				}
				string Cost = "Gold:" + BuyHeroUpgradeControl.Costs[Level];
				// Too little shows the "Insufficent Resources" dialog.
				if (Rules.CheckResources(Cost))
				{
					Rules.UseResources(Cost);
					Rules.SetUpgradeLevel(ID, Level + 1);
					// The tile shows the new level.
					Bought();
				}
				return true;
			}

			return base.OnCommand(Command);
		}
	}
}
