/*
 * Builds a 512-wide shop tile for one class ability and, beneath it, a block for each unlocked
 * ability whose Parent is that ability. Create stacks these blocks downward, keeping Height and a
 * running y offset in step as each title bar and clipped description is added, and calls
 * base.Create at the end. An ability the player lacks gets a buy button whose TapCommand carries
 * its ID, plus a resource price when a cost is given; an owned ability gets a checkmark. OnEnabled
 * later recolours the registered price by whether the player can afford it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace QualeVel
{
	class BuyAbilityTileControl : ViewControl
	{
		/// <summary>
		/// Price label per resource name, filled only in Create for the top ability. OnEnabled
		/// walks these keys and expects each one in ResourceCosts as well.
		/// </summary>
		private Dictionary<string, exSpriteFont> ResourceTexts = new Dictionary<string,exSpriteFont>();
		private Dictionary<string, int> ResourceCosts = new Dictionary<string,int>();

		public AbilityInfo Ability;

		private string sID;
		private string sTitle;
		private string sCost;
		private string sImage;

		/// <summary>
		/// Looks up the ability by class name and ability ID and stores placement; all layout waits
		/// for Create.
		/// </summary>
		public BuyAbilityTileControl(string Class, string ID, ViewControlAnchor _Anchor, Vector3 _Offset)
		{
			Ability = ClassManager.Class[Class].Abilities[ID];

			Command = "Command-AbilityClick:" + ID;

			Anchor = _Anchor;

			Offset = _Offset;
		}

		/// <summary>
		/// Each border property loads its prefab from Resources once and caches it in a static
		/// field shared by all tiles. It returns a fresh instance on every access, so each read
		/// adds a new GameObject.
		/// </summary>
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

		private string Command;

		public override void Create()
		{
			List<AbilityInfo> childPowers = new List<AbilityInfo>();
			// Collects unlocked children in the enumeration order of AbilityByID.Values, and that
			// order sets their top-to-bottom order in the tile.
			foreach (AbilityInfo child in ClassManager.AbilityByID.Values)
			{
				if (child.Parent == Ability.ID)
				{
					if (ClassManager.IsAbilityUnlocked(child.ID))
					{
						childPowers.Add(child);
					}
				}
			}

			// offset is the y of the next child's title bar, and Height grows alongside it; both
			// start one 83-unit title row down.
			float offset = -83;
			Height = 83;
			Width = 512;

			AddChild("AbilityTab", new ViewImage("TownUIAtlas1,skill_bg", ViewControlAnchor.TopLeft, new Vector3(0, 0, 0), 1.0f, true));
			AddChild("AbilityTabButton", new ViewImage("TownUIAtlas1,buy_icon_skill_bg", ViewControlAnchor.TopLeft, new Vector3(15, -15, -1), 1.0f, true));
			this["AbilityTabButton"].AddChild("AbilityTabIcon", new ViewImage(Ability.Icon, exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(0, 0, -1), true));
			// Stamina becomes part of a sprite name, so the icon is skipped when the value is
			// empty or "0".
			if (!string.IsNullOrEmpty(Ability.Stamina) && Ability.Stamina != "0")
			{
				this["AbilityTabButton"].AddChild("AbilityStaminaIcon", new ViewImage("TownUIAtlas1,buy_icon_stamina_" + Ability.Stamina, exPlane.Anchor.MidCenter, ViewControlAnchor.BotCenter, new Vector3(0, 13f, -1), false));
			}
			AddChild("TitleBar", new BorderControl(WhiteBoxBorder, ViewControlAnchor.TopLeft, new Vector3(+150, 0, -1), "", 506, 83));
			AddChild("TitleText", new ViewLabel(
				Ability.Name,
				ViewLabelSize.Medium,
				ViewControlAnchor.TopLeft, new Vector3(175, -23, -2)));

			if (!ClassManager.HasAbility(Ability.ID))
			{
				AddChild("BuyButton", new ButtonControl("TownUIAtlas1,buy_button", "TownUIAtlas1,buy_button_highlight", ViewControlAnchor.TopLeft, new Vector3(656.0f, 0f, 0f), "TapCommand-BuyAbilityClicked:" + Ability.ID, 1.0f));
				this["BuyButton"].AddChild("Label", new ViewLabel("BUY", ViewLabelSize.Medium, ViewControlAnchor.TopLeft, new Vector3(506 - 469, -12 - 10, -1)));
				if (!string.IsNullOrEmpty(Ability.Cost))
				{
					// Cost is read as resource:amount. Convert.ToInt32 throws on a non-numeric
					// amount, and a cost with no colon leaves CostParts[1] out of range.
					string[] CostParts = Ability.Cost.Split(':');
					AddChild("CostIcon", new SmallViewResource(CostParts[0], ViewControlAnchor.TopLeft, new Vector3(506, -10, -3), Convert.ToInt32(CostParts[1])));
					// The tile's own price is the one OnEnabled tints.
					ResourceTexts[CostParts[0]] = (this["CostIcon"] as SmallViewResource).Text.GetComponent<exSpriteFont>();
					ResourceCosts[CostParts[0]] = Convert.ToInt32(CostParts[1]);
				}
			}
			else
			{
				AddChild("Checkbox", new ViewImage("BaseAtlas1,checkbox", ViewControlAnchor.TopLeft, new Vector3(600, -26, -2), 1, true));
				AddChild("Check", new ViewImage("BaseAtlas1,check", ViewControlAnchor.TopLeft, new Vector3(602, -26 - 2, -3), 1, true));
			}

			AddChild("PowerDescription", new ViewLabel(
				Ability.Description,
				ViewLabelSize.Medium,
				ViewControlAnchor.TopLeft, new Vector3(175,
					-90,
					-3)));
			((ViewLabel)this["PowerDescription"]).Text = ViewChat.ClipText(Ability.Description, ((ViewLabel)this["PowerDescription"]).Font, 450f, false);

			// The closing Ability3 border goes on the bottom-most block. That is this block when
			// there are no children; otherwise it is the last child.
			if (childPowers.Count == 0)
			{
				AddChild("PowerDescriptionBackground", new BorderControl(Ability3Border, ViewControlAnchor.TopLeft, new Vector3(+150, -71, -1), "", 506, 40 + ((ViewLabel)this["PowerDescription"]).Font.boundingRect.height));
			}
			else
			{
				AddChild("PowerDescriptionBackground", new BorderControl(Ability1Border, ViewControlAnchor.TopLeft, new Vector3(+150, -71, -1), "", 506, 40 + ((ViewLabel)this["PowerDescription"]).Font.boundingRect.height));
			}

			// With a description bound height h of 30, Height becomes 83 + 58 = 141 and offset
			// moves by 58 - 12 = 46 to -129. The first child's bar then overlaps the description
			// frame, which ends at -141, by 12.
			Height += 40 + ((ViewLabel)this["PowerDescription"]).Font.boundingRect.height - 12;
			offset -= (40 + ((ViewLabel)this["PowerDescription"]).Font.boundingRect.height - 12) - 12;

			// childtotal counts from 1, so it equals childPowers.Count on the last child.
			int childtotal = 1;
			foreach (AbilityInfo child in childPowers)
			{
				AddChild("TitleBar:" + child.ID, new BorderControl(WhiteBoxBorder, ViewControlAnchor.TopLeft, new Vector3(+150, offset, -1), "", 506, 83));
				AddChild("TitleText:" + child.ID, new ViewLabel(
					child.Name,
					ViewLabelSize.Medium,
					ViewControlAnchor.TopLeft, new Vector3(165 + 10, offset - 23, -2)));

				AddChild("PowerDescription" + child.ID, new ViewLabel(
					child.Description,
					ViewLabelSize.Medium,
					ViewControlAnchor.TopLeft, new Vector3(175,
						offset - 90,
						-3)));
				((ViewLabel)this["PowerDescription" + child.ID]).Text = ViewChat.ClipText(child.Description, ((ViewLabel)this["PowerDescription" + child.ID]).Font, 450f, false);

				if (childtotal == childPowers.Count)
				{
					AddChild("PowerDescriptionBackground:" + child.ID, new BorderControl(Ability3Border, ViewControlAnchor.TopLeft, new Vector3(+150, offset - 71, -1), "", 506, 40 + ((ViewLabel)this["PowerDescription" + child.ID]).Font.boundingRect.height));
				}
				else
				{
					AddChild("PowerDescriptionBackground:" + child.ID, new BorderControl(Ability1Border, ViewControlAnchor.TopLeft, new Vector3(+150, offset - 71, -1), "", 506, 40 + ((ViewLabel)this["PowerDescription" + child.ID]).Font.boundingRect.height));
				}

				if (!ClassManager.HasAbility(child.ID))
				{
					AddChild("BuyButton:" + child.ID, new ButtonControl("TownUIAtlas1,buy_button", "TownUIAtlas1,buy_button_highlight", ViewControlAnchor.TopLeft, new Vector3(650 + 6.0f, offset, -3f), "TapCommand-BuyAbilityClicked:" + child.ID, 1.0f));
					this["BuyButton:" + child.ID].AddChild("Label", new ViewLabel("BUY", ViewLabelSize.Medium, ViewControlAnchor.TopLeft, new Vector3(506 - 469, -12 - 10, -1)));
					if (!string.IsNullOrEmpty(child.Cost))
					{
						string[] CostParts = child.Cost.Split(':');
						AddChild("CostIcon" + child.ID, new SmallViewResource(CostParts[0], ViewControlAnchor.TopLeft, new Vector3(530 + 6, offset - 10, -3), Convert.ToInt32(CostParts[1])));
					}
				}
				else
				{
					AddChild("Checkbox:" + child.ID, new ViewImage("BaseAtlas1,checkbox", ViewControlAnchor.TopLeft, new Vector3(600, offset - 26, -2), 1, true));
					AddChild("Check:" + child.ID, new ViewImage("BaseAtlas1,check", ViewControlAnchor.TopLeft, new Vector3(602, offset - 28, -3), 1, true));
				}

				// Each child adds 83 + 40 + h to Height but moves offset by 12 less. With h = 30,
				// Height grows by 153 and offset by 141.
				Height += 83;
				offset -= 83;
				Height += 40 + ((ViewLabel)this["PowerDescription" + child.ID]).Font.boundingRect.height;
				offset -= (40 + ((ViewLabel)this["PowerDescription" + child.ID]).Font.boundingRect.height - 12);

				++childtotal;
			}


			// Runs only after every child has been added and Height is final.
			base.Create();
		}

		/// <summary>
		/// Tints each registered price red when Rules.GetResource for that resource is below its
		/// cost, and white otherwise. Costs are fixed in Create, while this check runs again each
		/// time the control is enabled.
		/// </summary>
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
