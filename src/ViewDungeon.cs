/*
 * Builds and refreshes the dungeon's heads-up display from AdventureController's player, class
 * abilities, stamina, XP and item slot. The handedness pref puts the compass and the ability
 * buttons in opposite bottom corners, and CompassSize sets the compass scale or leaves the compass
 * out. Update polls every frame: the hearts and item slot are rebuilt only when their cached
 * values change, while stamina, XP and level text are rewritten each time. Keyboard input is read
 * only while the view is active. Compass commands and UI navigation become PlayerMove calls, and
 * Look switches moves into panning the map camera.
 */
using UnityEngine;
using QualeVel.Parts;

namespace QualeVel
{
	/// <summary>
	/// The dungeon's heads-up view: the compass that moves the hero (and the Wait button), one
	/// button per ability slot, the hearts, stamina stars, the XP bar with the hero's level, the
	/// item slot, the dungeon and level text, the gold, and the Look and options buttons.
	/// </summary>
	public class ViewDungeon : View
	{
		/// <summary>
		/// The compass layout (pref "CompassSize"): 0 medium, 1 large, 2 small, 3 PC (keys, no
		/// compass), 4 no UI at all, 5 swipe (no compass).
		/// </summary>
		public static int CompassSize = 0;

		/// <summary>
		/// Toggled by the Look command; while set, OnMove pans the camera instead of moving the
		/// hero.
		/// </summary>
		bool bLooking = false;
		/// <summary>
		/// The -1 starting value matches no real health, so the first Update draws the hearts.
		/// </summary>
		int ShownHealth = -1;
		int ShownMaxHealth = -1;
		/// <summary>
		/// How many Heart controls currently exist, so UpdateHearts knows how many to destroy
		/// before redrawing.
		/// </summary>
		int HeartCount = 0;
		/// <summary>
		/// Starts as null, so the first Update draws any string item slot, including an empty one.
		/// </summary>
		string ShownItem = null;

		/// <summary>
		/// These two arrays are parallel: index i pairs a command and control name with its
		/// direction letter, so their orders must match.
		/// </summary>
		static readonly string[] CompassCommands = { "North", "South", "East", "West" };
		static readonly string[] CompassDirections = { "N", "S", "E", "W" };

		public override void CreateControls()
		{
			AdventureController Controller = AdventureController.Controller;
			bool bLeft = Rules.GetHandedness() == "Left";
			ViewControlAnchor CompassCorner = bLeft ? ViewControlAnchor.BotLeft : ViewControlAnchor.BotRight;
			ViewControlAnchor AbilityCorner = bLeft ? ViewControlAnchor.BotRight : ViewControlAnchor.BotLeft;
			// The sign that moves offsets inward from the anchored corner: +1 for left-side
			// anchors and -1 for right-side ones.
			float Side = bLeft ? 1 : -1;
			// For size 4, the controls are pushed 10000 units off to the side instead of being
			// left out, so the lookups in Update still find them.
			float NoUI = CompassSize == 4 ? 10000 : 0;

			// Sizes 3, 4 and 5 get no compass buttons, which is why GlowDirection checks HasChild
			// first.
			if (CompassSize <= 2)
			{
				float Scale = 1f;
				if (CompassSize == 1)
				{
					Scale = 1.3f;
				}
				if (CompassSize == 2)
				{
					Scale = 0.75f;
				}
				// At scale 1, Step is 80 and Middle sits 160 units in from each edge, with North
				// at height 240; at 1.3, Step is 104 and Middle sits at 196.
				float Step = 80 * Scale;
				Vector3 Middle = new Vector3(Side * (40 + Step * 1.5f), 40 + Step * 1.5f, -5);
				AddControl("North", new ButtonControl("AdventureUIAtlas1,compass_north", CompassCorner, Middle + new Vector3(0, Step, 0), "Command-North", Scale));
				AddControl("South", new ButtonControl("AdventureUIAtlas1,compass_south", CompassCorner, Middle + new Vector3(0, -Step, 0), "Command-South", Scale));
				AddControl("East", new ButtonControl("AdventureUIAtlas1,compass_east", CompassCorner, Middle + new Vector3(Step, 0, 0), "Command-East", Scale));
				AddControl("West", new ButtonControl("AdventureUIAtlas1,compass_west", CompassCorner, Middle + new Vector3(-Step, 0, 0), "Command-West", Scale));
				AddControl("Wait", new ButtonControl("AdventureUIAtlas1,compass_wait", CompassCorner, Middle, "Command-Wait", Scale));
			}

			// The array index is the slot: slot 2's button sits at height 60 + 2 * 90 = 240.
			BaseAdventuringAbility[] Abilities = Controller.PlayerClass._Abilites;
			for (int i = 0; i < Abilities.Length; i++)
			{
				// An empty slot (a plain ability) gets no button.
				if (Abilities[i].GetType() == typeof(BaseAdventuringAbility))
				{
					continue;
				}
				AddControl("Ability" + i, new ViewAbilityButton(Abilities[i], AbilityCorner, new Vector3(-Side * 60 + NoUI, 60 + i * 90, -5), true, i));
			}

			AddControl("Options", new ButtonControl("AdventureUIAtlas1,button_options", ViewControlAnchor.TopRight, new Vector3(-40 + NoUI, -40, -5), "Command-Options"));
			AddControl("Look", new ButtonControl("AdventureUIAtlas1,button_look", ViewControlAnchor.TopRight, new Vector3(-120 + NoUI, -40, -5), "Command-Look"));

			// The bar's children stack at z -1, -2 and -3, so the fill is drawn under the frame
			// and the level text sits on top.
			AddControl("XPBar", new ViewImage("AdventureUIAtlas1,xp_bar_bg", ViewControlAnchor.TopCenter, new Vector3(NoUI, -30, -5), 1, false));
			this["XPBar"].AddChild("Fill", new ViewImage("AdventureUIAtlas1,xp_bar_fill", ViewControlAnchor.MidLeft, new Vector3(0, 0, -1), 1, false));
			this["XPBar"].AddChild("Frame", new ViewImage("AdventureUIAtlas1,xp_bar_frame", ViewControlAnchor.MidCenter, new Vector3(0, 0, -2), 1, false));
			this["XPBar"].AddChild("XPLevel", new ViewLabel("Level " + Controller.XPLevel, ViewLabelSize.Small, ViewControlAnchor.MidCenter, new Vector3(0, 0, -3)));

			AddControl("LevelLabel", new ViewLabel(string.Empty, ViewLabelSize.Small, ViewControlAnchor.TopCenter, new Vector3(NoUI, -70, -5)));

			AddControl("ItemButton", new ButtonControl("AdventureUIAtlas1,item_slot", ViewControlAnchor.TopLeft, new Vector3(60 + NoUI, -150, -5), "Command-UseItem"));
			this["ItemButton"].AddChild("Item", new ViewImage("BaseAtlas1,Blank", ViewControlAnchor.MidCenter, new Vector3(0, 0, -1), 1, false));
			this["ItemButton"]["Item"].AddChild("ItemText", new ViewLabel(string.Empty, ViewLabelSize.Tiny, ViewControlAnchor.MidLeft, new Vector3(50, 0, -1)));

			// One star slot for each point of MaxStamina at creation time; Update skips any slot
			// that doesn't exist.
			for (int i = 0; i < Controller.MaxStamina; i++)
			{
				AddControl("Stamina" + i, new ViewImage("BaseAtlas1,Blank", ViewControlAnchor.TopLeft, new Vector3(30 + i * 30 + NoUI, -80, -5), 1, false));
			}

			AddControl("Gold", new ViewAdventureResource("Gold", ViewControlAnchor.TopRight, new Vector3(-300 + NoUI, -40, -5)));

			// Resetting the caches makes the next Update redraw the hearts and item slot on the
			// freshly created controls.
			ShownHealth = -1;
			ShownMaxHealth = -1;
			HeartCount = 0;
			ShownItem = null;
		}

		/// <summary>
		/// The rebuilt view shows the hero's running effects again, as Actor.ApplyEffect placed
		/// them.
		/// </summary>
		public override void OnRecreate()
		{
			// Only effects with no Icon and no forced duration get an icon here. Each is placed at
			// x = 530 + 64 * (nEffect - 1), so effect 1 sits at 530 and effect 2 at 594, and a
			// duration number is parented to its face.
			foreach (Effect E in AdventureController.Controller.Player.Effects)
			{
				if (string.IsNullOrEmpty(E.Icon) && !E.bForceDuration)
				{
					ViewControl Icon = AddControl("Effect" + E.nEffect, new ViewImage(E.Image, exPlane.Anchor.TopRight, ViewControlAnchor.TopLeft, new Vector3(450 + 64 * (E.nEffect - 1) + 80, -40, -100), false, 1f, null, false));
					Icon.AddElement("Text", AssetManager.SmallFontInstance, true);
					Icon.Elements["Text"].transform.parent = Icon.Elements["ButtonFace"].transform;
					Icon.Elements["Text"].transform.localPosition = new Vector3(-45, -45, -101);
					Icon.Elements["Text"].GetComponent<exSpriteFont>().text = E.Duration.ToString();
				}
			}
		}

		public override void Update()
		{
			AdventureController Controller = AdventureController.Controller;
			// With no hero there is nothing to show or control.
			if (Controller.Player == null)
			{
				return;
			}

			UpdateHearts();

			// Stars are lit for i < Stamina: with Stamina 2 of 4, slots 0 and 1 show stars and
			// slots 2 and 3 are blank.
			for (int i = 0; i < Controller.MaxStamina; i++)
			{
				if (HasChild("Stamina" + i))
				{
					SpriteManager.Instance.SetSprite(this["Stamina" + i].Elements["ButtonFace"], i < Controller.Stamina ? "AdventureUIAtlas1,stamina_star" : "BaseAtlas1,Blank");
				}
			}

			ViewImage Fill = this["XPBar"]["Fill"] as ViewImage;
			Fill.Sprite.customSize = true;
			// Multiplying by 200f first keeps the division in floating point: 30 XP of 120 gives a
			// fill 50 units wide.
			Fill.Sprite.width = 200f * Controller.XP / Controller.XPForNextLevel();
			(this["XPBar"]["XPLevel"] as ViewLabel).Text = "Level " + Controller.XPLevel;

			(this["LevelLabel"] as ViewLabel).Text = AdventureController.CurrentDungeonBlueprint.Title + " - " + AdventureController._CurrentLevel + "/" + AdventureController.CurrentDungeonBlueprint.Levels;

			// Redrawn only when the slot changes; an empty string means no item.
			if (ShownItem != Controller.ItemSlot)
			{
				ShownItem = Controller.ItemSlot;
				if (ShownItem == string.Empty)
				{
					(this["ItemButton"]["Item"] as ViewImage).Image = "BaseAtlas1,Blank";
					(this["ItemButton"]["Item"]["ItemText"] as ViewLabel).Text = string.Empty;
				}
				else
				{
					// The item slot holds a blueprint name, which must be a key in Blueprints.
					ActorBlueprint B = ActorFactory.Factory.Blueprints[ShownItem];
					(this["ItemButton"]["Item"] as ViewImage).Image = B.GetTag("Image", string.Empty);
					(this["ItemButton"]["Item"]["ItemText"] as ViewLabel).Text = B.GetTag("DisplayName", ShownItem);
				}
			}

			// The display above refreshes even while inactive, but input is read only while the
			// view is active.
			if (!bActive)
			{
				return;
			}
			if (InputManager.GetInputDown("Wait"))
			{
				Controller.PlayerWait();
			}
			if (InputManager.GetInputDown("Select Melee"))
			{
				Controller.SelectDefaultMelee();
			}
			// Starts at slot 1, so the key "Ability 1" fires slot 1; slot 0 has no numbered key,
			// and "Select Melee" covers it.
			for (int i = 1; i < Controller.PlayerClass._Abilites.Length; i++)
			{
				if (InputManager.GetInputDown("Ability " + i))
				{
					Controller.Views_OnCommand("Ability_" + Controller.PlayerClass._Abilites[i].GetCommand());
				}
			}
		}

		/// <summary>
		/// The hero's hearts, two health to a heart (a half heart for an odd one), redrawn when the
		/// health changes.
		/// </summary>
		void UpdateHearts()
		{
			Combat C = AdventureController.Controller.Player.GetPart<Combat>();
			// A change in either health or max health triggers a redraw, though the heart count
			// depends on health alone.
			if (C.Health == ShownHealth && C._MaxHealth == ShownMaxHealth)
			{
				return;
			}
			ShownHealth = C.Health;
			ShownMaxHealth = C._MaxHealth;

			for (int i = 0; i < HeartCount; i++)
			{
				DestroyControl("Heart" + i);
			}
			// Health 5 gives (5 + 1) / 2 = 3 hearts: heart 0 (5 left) and heart 1 (3 left) are
			// full, and heart 2 (1 left) is a half; health 0 or below gives none.
			HeartCount = (Mathf.Max(C.Health, 0) + 1) / 2;
			float NoUI = CompassSize == 4 ? 10000 : 0;
			for (int i = 0; i < HeartCount; i++)
			{
				string Image = C.Health - i * 2 >= 2 ? Rules.GetHealthImage(C.HealthType) : Rules.GetHalfHealthImage(C.HealthType);
				AddControl("Heart" + i, new ViewImage(Image, ViewControlAnchor.TopLeft, new Vector3(30 + i * 34 + NoUI, -30, -5), 1, false));
				// Hearts added while the view is active are enabled at once.
				if (bActive)
				{
					this["Heart" + i].Enable();
				}
			}
			// Lays the view out again so the new hearts take their positions.
			InternalLayout(false);
		}

		/// <summary>
		/// Lights the compass button of a direction ("N", "S", "E", "W"); null puts them all back.
		/// </summary>
		public void GlowDirection(string Direction)
		{
			for (int i = 0; i < CompassCommands.Length; i++)
			{
				if (!HasChild(CompassCommands[i]))
				{
					continue;
				}
				// The matching direction is tinted yellow and the others reset to white; null
				// matches nothing, so all go white.
				Color Glow = CompassDirections[i] == Direction ? new Color(1f, 1f, 0.4f, 1f) : new Color(1f, 1f, 1f, 1f);
				this[CompassCommands[i]].Elements["ButtonFace"].GetComponent<exSprite>().color = Glow;
			}
		}

		public override bool OnUINavigate(string Dir)
		{
			for (int i = 0; i < CompassCommands.Length; i++)
			{
				// Dir is matched against the command names such as "North"; the method returns
				// true even when nothing matches.
				if (CompassCommands[i] == Dir)
				{
					AdventureController.Controller.PlayerMove(CompassDirections[i]);
				}
			}
			return true;
		}

		/// <summary>
		/// While looking around, a move pans the map instead of moving the hero.
		/// </summary>
		public override bool OnMove(string Direction)
		{
			// While looking, the map pans and the method returns false; otherwise it returns true.
			if (bLooking)
			{
				Pan(Direction);
				return false;
			}
			return true;
		}

		public override bool Pan(string Direction)
		{
			Camera MapCamera = AdventureController.Controller.MapCamera;
			Vector3 Step = new Vector3(0, 0, 0);
			// N and S are read from the start and E and W from the end, so "SW" steps one cell
			// down and one left. "East" and "West" need explicit checks because they don't end in
			// their letter.
			if (Direction.StartsWith("N"))
			{
				Step.y = Map.CellTileHeight;
			}
			if (Direction.StartsWith("S"))
			{
				Step.y = -Map.CellTileHeight;
			}
			if (Direction.EndsWith("E") || Direction == "East")
			{
				Step.x = Map.CellTileWidth;
			}
			if (Direction.EndsWith("W") || Direction == "West")
			{
				Step.x = -Map.CellTileWidth;
			}
			MapCamera.transform.position += Step;
			return true;
		}

		public override bool OnCommand(string Command)
		{
			for (int i = 0; i < CompassCommands.Length; i++)
			{
				if (CompassCommands[i] == Command)
				{
					AdventureController.Controller.PlayerMove(CompassDirections[i]);
					return true;
				}
			}
			if (Command == "Wait")
			{
				AdventureController.Controller.PlayerWait();
				return true;
			}
			if (Command == "Look")
			{
				// Turning Look off recenters the camera on the hero.
				bLooking = !bLooking;
				if (!bLooking)
				{
					AdventureController.Controller.Player.CenterCamera();
				}
				return true;
			}
			if (Command == "Back")
			{
				// Back is passed to the controller as an Options command.
				AdventureController.Controller.Views_OnCommand("Options");
				return true;
			}
			return false;
		}
	}
}
