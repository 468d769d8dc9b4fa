/*
 * Builds a shop row for one hero upgrade, identified by ID, showing its name, a five-star level
 * bar, a gold price and a clipped description inside one framed background. The constructor only
 * stores the texts and placement. Create reads the current level from Rules.GetUpgradeLevel, picks
 * the star sprites and the price from Costs, sizes the frame to the final Height and then calls
 * base.Create. OnEnabled applies the same red or white affordability tint as the other buy tiles
 * to any registered price.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace QualeVel
{
	class BuyHeroUpgradeControl : ViewControl
	{
		private Dictionary<string, exSpriteFont> ResourceTexts = new Dictionary<string,exSpriteFont>();
		private Dictionary<string, int> ResourceCosts = new Dictionary<string,int>();

		private string sID;
		private string sTitle;
		private string sCost;
		private string sImage;

		private string ID;
		private string Name;
		private string Text;
		private string Icon;

		public BuyHeroUpgradeControl(string _Name, string _Text, string _Icon, string _ID, ViewControlAnchor _Anchor, Vector3 _Offset)
		{
			Command = "Command-AbilityClick:" + ID;

			Anchor = _Anchor;

			Offset = _Offset;
			
			Name = _Name;
			Text = _Text;
			Icon = _Icon;
			ID = _ID;
		}

		private string Command;

		private static GameObject _WhiteBoxPrefab = null;
		public static GameObject WhiteBoxBorder
		{
			get
			{
				if (_WhiteBoxPrefab == null)
				{
					_WhiteBoxPrefab = (GameObject)Resources.Load("Prefabs/WhiteBoxBorderPrefab");
				}
				return (GameObject)GameObject.Instantiate(_WhiteBoxPrefab);
			}
		}

		private static GameObject _Ability3BorderPrefab = null;
		public static GameObject Ability3Border
		{
			get
			{
				if (_Ability3BorderPrefab == null)
				{
					_Ability3BorderPrefab = (GameObject)Resources.Load("Prefabs/AbilityBorder3Prefab");
				}
				return (GameObject)GameObject.Instantiate(_Ability3BorderPrefab);
			}
		}

		private static GameObject Ability2BorderPrefab = null;
		public static GameObject Ability2Border
		{
			get
			{
				if (Ability2BorderPrefab == null)
				{
					Ability2BorderPrefab = (GameObject)Resources.Load("Prefabs/AbilityBorder2Prefab");
				}
				return (GameObject)GameObject.Instantiate(Ability2BorderPrefab);
			}
		}

		private static GameObject Ability1BorderPrefab = null;
		public static GameObject Ability1Border
		{
			get
			{
				if (Ability1BorderPrefab == null)
				{
					Ability1BorderPrefab = (GameObject)Resources.Load("Prefabs/AbilityBorder1Prefab");
				}
				return (GameObject)GameObject.Instantiate(Ability1BorderPrefab);
			}
		}

		private static GameObject UpgradeBorderPrefab = null;
		public static GameObject UpgradeBorder
		{
			get
			{
				if (UpgradeBorderPrefab == null)
				{
					UpgradeBorderPrefab = (GameObject)Resources.Load("Prefabs/UpgradeBorderPrefab");
				}
				return (GameObject)GameObject.Instantiate(UpgradeBorderPrefab);
			}
		}

		/// <summary>
		/// Gold price indexed by the current upgrade level. Level 0 costs 750, level 4 costs 3750
		/// and level 5 maps to 0; the array covers levels 0 through 5 only.
		/// </summary>
		public static int[] Costs = { 750, 1500, 2250, 3000, 3750, 0 };

		public override void Create()
		{
			Height = 83;
			Width = 512;

			int level = Rules.GetUpgradeLevel(ID);

			// A blank image serves as the parent that the stars are positioned against.
			AddChild("AbilityTabStarBase", new ViewImage("BaseAtlas1,Blank", ViewControlAnchor.TopLeft, new Vector3(163, -50, -1), 1, true));

			float spacingstartx = 0;
			float spacingy = 0;
			float spacing = 38;
			// Star i is full when level > i. At level 3, stars 1 to 3 are full and 4 to 5 are
			// empty, placed at x 0, 38, 76, 114 and 152.
			for (int i = 0; i < 5; ++i)
			{
				this["AbilityTabStarBase"].AddChild("AbilityLevelStar" + (i + 1).ToString(),
					new ViewImage(
						level <= i ? "TownUIAtlas1,upgrade_star_empty" : "TownUIAtlas1,upgrade_star_full",
						exPlane.Anchor.TopLeft,
						ViewControlAnchor.MidLeft, new Vector3(spacingstartx + spacing * i, spacingy, -1)));
			}
			
			AddChild("TitleText", new ViewLabel(
				Name,
				ViewLabelSize.Medium,
				ViewControlAnchor.TopLeft, new Vector3(175,
					-5,
					-2)));
			((ViewLabel)this["TitleText"]).SetBrown();

			// Either branch adds a buy button carrying the upgrade ID and a gold price from Costs
			// at the current level; for example, level 2 shows 2250.
			if (Rules.GetUpgradeLevel(ID) <= 0)
			{
				AddChild("BuyButton", new ButtonControl("TownUIAtlas1,upgrade_buy_button", "TownUIAtlas1,upgrade_buy_button_highlight", ViewControlAnchor.TopLeft, new Vector3(650.0f + 1.0f, 4f - 0.5f - 4f, -5f), "TapCommand{nopunch}-BuyUpgradeClicked:" + ID, 1.0f));

				this["BuyButton"].AddChild("Label",
					new ViewLabel(
						"BUY",
						ViewLabelSize.Medium, ViewControlAnchor.TopLeft,
						new Vector3(506 - 449, -12 - 16, -11)));

				AddChild("CostIcon", new SmallViewResource("Gold", ViewControlAnchor.TopLeft, new Vector3(506, -10, -3), Costs[Rules.GetUpgradeLevel(ID)]));
			}
			else
			{
				AddChild("BuyButton", new ButtonControl("TownUIAtlas1,upgrade_buy_button", "TownUIAtlas1,upgrade_buy_button_highlight", ViewControlAnchor.TopLeft, new Vector3(650.0f + 1.0f, 4f - 0.5f - 4f, -5f), "TapCommand{nopunch}-BuyUpgradeClicked:" + ID, 1.0f));

				this["BuyButton"].AddChild("Label",
					new ViewLabel(
						"BUY",
						ViewLabelSize.Medium, ViewControlAnchor.TopLeft,
						new Vector3(506 - 449, -12 - 16, -11)));

				AddChild("CostIcon", new SmallViewResource("Gold", ViewControlAnchor.TopLeft, new Vector3(506, -10, -3), Costs[Rules.GetUpgradeLevel(ID)]));

			}

			// Small form factor screens get the Medium label size and others get Small. Both are
			// clipped to a width of 450 using the label's font.
			if (Rules.IsSmallFormFactor())
			{
				AddChild("PowerDescription", new ViewLabel(
				Text,
				ViewLabelSize.Medium,
				ViewControlAnchor.TopLeft, new Vector3(175,
					-100,
					-3)));
				((ViewLabel)this["PowerDescription"]).Text = ViewChat.ClipText(Text, ((ViewLabel)this["PowerDescription"]).Font, 450f, false);
			}
			else
			{
				AddChild("PowerDescription", new ViewLabel(
				Text,
				ViewLabelSize.Small,
				ViewControlAnchor.TopLeft, new Vector3(175,
					-100,
					-3)));
				((ViewLabel)this["PowerDescription"]).Text = ViewChat.ClipText(Text, ((ViewLabel)this["PowerDescription"]).Font, 450f, false);
			}

			// Height ends at 83 + 40 + h - 12 + 60 = 171 + h, e.g. 201 when the description's
			// bound height h is 30. The frame, drawn from y 0, spans all of it.
			Height += 40 + ((ViewLabel)this["PowerDescription"]).Font.boundingRect.height - 12 + 60;
			AddChild("PowerDescriptionBackground", new BorderControl(UpgradeBorder, ViewControlAnchor.TopLeft, new Vector3(+150, 0, -1), "", 506, Height));
			this["PowerDescriptionBackground"].Elements["Image"].name = "!!!!BORDER";

			base.Create();
		}

		public override void OnEnabled()
		{
			foreach (string key in ResourceTexts.Keys)
			{
				if (Rules.GetResource(key) < ResourceCosts[key])
				{
					ResourceTexts[key].topColor = new Color(0.8f, 0.2f, 0.2f);
					ResourceTexts[key].botColor = new Color(0.8f, 0.2f, 0.2f);
				}
				else
				{
					ResourceTexts[key].topColor = new Color(1f, 1f, 1f);
					ResourceTexts[key].botColor = new Color(1f, 1f, 1f);
				}
			}
		}
	}
}
