/*
 * Shows a dialog for one consumable with Use, Keep and Discard buttons, and carries out the chosen
 * action. Setting Item fills the title, image and description, and the Text setter clips the
 * description and resizes the dialog and its border image to fit. Buttons, the Accept and Wait
 * inputs and the Z, X and C keys all lead to the command names Use, Keep or Discard handled in
 * OnCommand. InventoryItem says whether the item already sits in the controller's item slot, which
 * decides whether the slot is cleared, used up or replaced. Targeted scrolls hand off to the
 * TargetedAbility view and finish inside its callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace QualeVel
{
	class ViewUseItem : View
	{
		/// <summary>
		/// True when the item came from the player's item slot. False when it was just found: Keep
		/// then stores it, and Use or Discard leave the slot alone.
		/// </summary>
		public bool InventoryItem = true;

		string _Text = string.Empty;
		/// <summary>
		/// Clips the text to 400 units wide (505 on small form factor), then sizes the dialog from
		/// the clipped label's bounds. Width is 64 + text width + 140, and height is 158 + text
		/// height + the border image's top and bottom borders. For example, a 300 by 80 text with
		/// 16-unit borders gives a 504 by 270 dialog. InternalLayout runs last, so the children are
		/// placed against the new size.
		/// </summary>
		public string Text { 
			get { return _Text; }
			set {
				_Text = value;
				int Width = 400;
				if(Rules.IsSmallFormFactor())
				{
					Width = 505;
				}
				(this["Dialog"]["Text"] as ViewLabel).Text = ViewChat.ClipText(Text, (this["Dialog"]["Text"] as ViewLabel).Font, Width);
				float FinalWidth = 64f + (this["Dialog"]["Text"] as ViewLabel).Font.boundingRect.width + 140;
				float FinalHeight = 158f + (this["Dialog"]["Text"] as ViewLabel).Font.boundingRect.height + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.top + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.bottom;
				this["Dialog"].Width = FinalWidth;
				this["Dialog"].Height = FinalHeight;
				// On small form factor the border image is fixed at 750 wide and the dialog at
				// 650, whatever the text width. Only the height follows the text.
				if(Rules.IsSmallFormFactor())
				{
					this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().width = 750;
					this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().height = FinalHeight;
					this["Dialog"].Width = 650;
					FinalWidth = 750;
				}
				else
				{
					this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().width = FinalWidth;
					this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().height = FinalHeight;
				}
				this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().Commit();
				InternalLayout();
			} }

		string _Item;
		/// <summary>
		/// Text is assigned first, so the dialog is resized before the title and image change.
		/// Title and image come from the blueprint's DisplayName and Image tags. The value is
		/// stored last.
		/// </summary>
		public string Item
		{
			get
			{
				return _Item;
			}
			set
			{
				Text = Rules.GetItemDescription(value);
				(this["Dialog"]["Title"] as ViewLabel).Text = QualeVel.ActorFactory.Factory.Blueprints[value].GetTag("DisplayName", string.Empty);
				(this["Dialog"]["Image"] as ViewImage).Image = QualeVel.ActorFactory.Factory.Blueprints[value].GetTag("Image", string.Empty);
				_Item = value;
			}
		}
		
		/// <summary>
		/// Static, so every instance shares it, and nothing in this class resets it. EnterView adds
		/// one each time the dialog opens while the player has the AccessorymodLuckyCoin part.
		/// </summary>
		public static int LuckyCoinState = 0;
		
		public override void EnterView()
		{
			string DiscardText = "Cash";
			if(AdventureController.Controller.Player.HasPart("AccessorymodLuckyCoin"))
			{
				LuckyCoinState++;
			}
			// Only the value 1 gives Reroll. With the coin, the first opening makes it 1 (Reroll),
			// and the next makes it 2 (Cash).
			if (LuckyCoinState == 1)
			{
				DiscardText = "Reroll";
			}
			else
			{
				DiscardText = "Cash";
			}
			(this["Dialog"]["Discard"] as ViewGenericButton).Text = DiscardText;
			base.EnterView();
		}
		public override void AfterEnterView()
		{
			// One row of three buttons for navigation. Keep is preselected, so pressing Accept
			// straight away fires Keep.
			SetNavGrid(new string[,] { { "Dialog,Use", "Dialog,Keep", "Dialog,Discard" } });
			SelectDefault("Dialog,Keep");
		}

		string OldView = "Town";
		public override void CreateControls()
		{
			AddControl("Dialog", new ImagePanelControl("GenericDialog", ViewControlAnchor.MidCenter, new Vector3(0, 0), "Command-Back"));
			// Small form factor gets 240x100 buttons spaced 250 apart at y -30, instead of 128x64
			// buttons spaced 150 apart at y 30. Discard starts as "Cash" and EnterView relabels
			// it.
			if(Rules.IsSmallFormFactor())
			{
				this["Dialog"].AddChild("Use", new ViewGenericButton("Use",240,100, ViewControlAnchor.BotCenter, new Vector3(-250,-30,-1), "Command-Use", string.Empty, true));
				this["Dialog"].AddChild("Keep", new ViewGenericButton("Keep",240,100, ViewControlAnchor.BotCenter, new Vector3(0,-30,-1), "Command-Keep", string.Empty, true));
				this["Dialog"].AddChild("Discard", new ViewGenericButton("Cash",240,100, ViewControlAnchor.BotCenter, new Vector3(+250,-30,-1), "Command-Discard", string.Empty, true));
			}
			else
			{
				this["Dialog"].AddChild("Use", new ViewGenericButton("Use",128,64, ViewControlAnchor.BotCenter, new Vector3(-150,30,-1), "Command-Use", string.Empty, true));
				this["Dialog"].AddChild("Keep", new ViewGenericButton("Keep",128,64, ViewControlAnchor.BotCenter, new Vector3(0,30,-1), "Command-Keep", string.Empty, true));
				this["Dialog"].AddChild("Discard", new ViewGenericButton("Cash",128,64, ViewControlAnchor.BotCenter, new Vector3(+150,30,-1), "Command-Discard", string.Empty, true));
			}
			int WidthAdjust = 0;
			if(Rules.IsSmallFormFactor())
			{
				WidthAdjust += 20;
			}
			// The image offset x is 20, or 40 on small form factor.
			this["Dialog"].AddChild("Image", new ViewImage("BaseItemAtlas1,RedPotion", exPlane.Anchor.TopRight, ViewControlAnchor.TopRight, new Vector3(20+WidthAdjust, -50, -1)));
			this["Dialog"].AddChild("Title", new ViewLabel(string.Empty, ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -20, -1)));
			(this["Dialog"]["Title"] as ViewLabel).SetBrown();
			int OffsetX = 0;
			if(Rules.IsSmallFormFactor())
			{
				OffsetX = -40;
			}
			// The description label starts at x 32 (or -8 on small form factor) and y -120. The
			// Text setter fills it.
			this["Dialog"].AddChild("Text", new ViewLabel(string.Empty, ViewLabelSize.Medium, ViewControlAnchor.TopLeft, new Vector3(32+OffsetX, -120, -1)));
		}

		/// <summary>
		/// Accept or Wait fires the selected control's command with its prefix stripped, so
		/// "Command-Keep" becomes "Keep", the same name OnCommand matches. Nothing fires if nothing
		/// is selected or the selected control has no command.
		/// </summary>
		public override void Update()
		{
			if (InputManager.GetInputDown("Accept") || InputManager.GetInputDown("Wait"))
			{
				if (CurrentlySelected == null || CurrentlySelected.SelectedCommand == null)
				{
					return;
				}
				ViewManager.Manager.FireCommand(CurrentlySelected.SelectedCommand.Replace("Command-", string.Empty).Replace("Command{nopunch}-", string.Empty));
			}
		}

		/// <summary>
		/// Z, X and C stand for Use, Keep and Discard, checked in that order, so only the first
		/// held key fires. Returns false when none of the three is down.
		/// </summary>
		public override bool AnyKeyDown()
		{
			if (InputManager.GetKeyDown(KeyCode.Z))
			{
				Manager.FireCommand("Use");
				return true;
			}
			if (InputManager.GetKeyDown(KeyCode.X))
			{
				Manager.FireCommand("Keep");
				return true;
			}
			if (InputManager.GetKeyDown(KeyCode.C))
			{
				Manager.FireCommand("Discard");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles Use, Discard and Keep and returns false after each; any other command returns
		/// true. Use compares Item against each known id in turn. An id that matches no block still
		/// reaches the item-slot bookkeeping at the end.
		/// </summary>
		public override bool OnCommand(string Command)
		{
			if (Command == "Use")
			{
				Actor Player = AdventureController.Controller.Player;
				// Berserk is applied only when absent, so a second potion during the effect does
				// not extend it, unlike Haste and Invisibility below.
				if (Item == "BeserkerPotion")
				{
					if (!AdventureController.Controller.Player.HasEffect("Beserk"))
						AdventureController.Controller.Player.ApplyEffect(new QualeVel.Parts.Beserk(15));
					AdventureController.Controller.Player.PlaySound("glug");
					Manager.SetView("Dungeon");
				}
				if (Item == "HastePotion")
				{
					// When already hasted, 30 is added to the remaining duration instead of
					// applying a second effect, and the effect images are refreshed.
					if (!AdventureController.Controller.Player.HasEffect("Hasted"))
						AdventureController.Controller.Player.ApplyEffect(new QualeVel.Parts.Hasted(30));
					else
					{
						AdventureController.Controller.Player.GetEffect("Hasted").Duration += 30;
						AdventureController.Controller.Player.UpdateEffectImages();
					}
					AdventureController.Controller.Player.PlaySound("glug");
					Manager.SetView("Dungeon");
				}
				// StoneHealth is raised to 6 but never lowered: 3 becomes 6, while 8 stays 8.
				if (Item == "StoneskinPotion")
				{
					// Stoneskin
					if (Player.GetPart<QualeVel.Parts.Combat>().StoneHealth < 6)
						Player.GetPart<QualeVel.Parts.Combat>().StoneHealth = 6;
					AdventureController.Controller.Player.PlaySound("glug");
					Manager.SetView("Dungeon");
				}
				if (Item == "HealthPotion")
				{
					// Health is set straight to _MaxHealth. GoatsMilk below does the same and also
					// refills stamina.
					AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>().Health = AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>()._MaxHealth;
					AdventureController.Controller.Player.PlaySound("glug");
					Manager.SetView("Dungeon");
				}
				if (Item == "GoatsMilk")
				{
					AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>().Health = AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>()._MaxHealth;
					AdventureController.Controller.Stamina = AdventureController.Controller.MaxStamina;
					AdventureController.Controller.Player.PlaySound("glug");
					Manager.SetView("Dungeon");
				}
				if (Item == "StaminaPotion")
				{
					AdventureController.Controller.Stamina = AdventureController.Controller.MaxStamina;
					AdventureController.Controller.Player.PlaySound("glug");
					Manager.SetView("Dungeon");
				}
				if (Item == "InvisibilityPotion")
				{
					if (!AdventureController.Controller.Player.HasEffect("Hidden"))
						AdventureController.Controller.Player.ApplyEffect(new QualeVel.Effects.Hidden(50));
					else
					{
						AdventureController.Controller.Player.GetEffect("Hidden").Duration += 50;
						AdventureController.Controller.Player.UpdateEffectImages();
					}
					Manager.SetView("Dungeon");
					AdventureController.Controller.Player.PlaySound("glug");
				}
				// Scrolls
				if (Item == "FrostyConeScroll")
				{
					// Every cell within 5 gets the ground-ice animation with a delay of Random(10,
					// 100) / 100, so a roll of 37 gives 0.37. Each non-player combatant there is
					// frozen for 11.
					foreach (QualeVel.Cell C in Player.CurrentCell.GetAdjacentCells(5, false))
					{
						C.PlayOneoffAnimation("spells/groundice", (Rules.Random(10, 100) / 100f), new Vector3(0, 0, -50));
						if (C.CombatObject != null && !C.CombatObject.IsPlayer())
						{
							C.CombatObject.ApplyEffect(new QualeVel.Parts.Frozen(11));
						}
					}
					Player.PlaySound("Crystal1");
					AdventureController.Controller.Views.SetView("Dungeon");
				}
				// Sets up the TargetedAbility view for a direction choice of range 7 and switches
				// to it. The spell runs in the OnSelectedDirection callback. The method returns
				// false at once and skips the bookkeeping at the end, so the slot is cleared
				// inside the callback instead.
				if (Item == "FireballScroll")
				{
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).Range = 7;
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).Radius = 1;
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).Shape = TargetedAbilityShape.Direction;
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).OnSelectedDirection += delegate(string Direction)
					{
						ViewManager.Manager.SetView("Dungeon");
						bool FrozenFireball = false;
						Player.PlaySound("Blast1");
						List<Cell> CellsInPath = new List<Cell>();
						float Delay = 0;
						int MiniDelay = 0;
						Cell Pos = Player.CurrentCell;
						int LeftWidth = 1;
						int RightWidth = 1;

						// Walks up to 7 cells from the player in the chosen direction and stops at
						// the map edge. Each path cell is added along with LeftWidth and
						// RightWidth cells across the direction: N or S widens to E and W, and any
						// other direction widens to N and S. A full path is 21 cells.
						for (int i = 0; i < 7; i++)
						{
							Pos = Pos.GetCellFromDirection(Direction);
							if (Pos == null)
							{
								break;
							}
							CellsInPath.Add(Pos);
							if (Direction.ToUpper() == "N" || Direction.ToUpper() == "S")
							{
								Cell Q = Pos;
								for (int j = 0; j < LeftWidth; j++)
								{
									if (Q.GetCellFromDirection("E") != null)
									{
										CellsInPath.Add(Q.GetCellFromDirection("E"));
									}
									Q = Q.GetCellFromDirection("E");
								}
								Q = Pos;
								for (int j = 0; j < RightWidth; j++)
								{
									if (Q.GetCellFromDirection("W") != null)
									{
										CellsInPath.Add(Q.GetCellFromDirection("W"));
									}
									Q = Q.GetCellFromDirection("W");
								}
							}
							else
							{
								Cell Q = Pos;
								for (int j = 0; j < LeftWidth; j++)
								{
									if (Q.GetCellFromDirection("N") != null)
									{
										CellsInPath.Add(Q.GetCellFromDirection("N"));
									}
									Q = Q.GetCellFromDirection("N");
								}
								Q = Pos;
								for (int j = 0; j < RightWidth; j++)
								{
									if (Q.GetCellFromDirection("S") != null)
									{
										CellsInPath.Add(Q.GetCellFromDirection("S"));
									}
									Q = Q.GetCellFromDirection("S");
								}
							}
						}
						List<Actor> Victims = new List<Actor>();
						foreach (Cell C in CellsInPath)
						{
							if (FrozenFireball)
							{
								C.PlayOneoffAnimation("spells/groundice", Delay, new Vector3(0, 0, -50));
							}
							else
							{
								C.Flames(Delay);
							}
							// Delay rises by 0.10 after every third cell. When both side cells
							// exist, each row of three shares one delay: row 1 at 0, row 2 at
							// 0.10, row 7 at 0.60.
							MiniDelay++;
							if (MiniDelay >= 3)
							{
								MiniDelay = 0;
								Delay += 0.10f;
							}
							// Victims skips duplicates, so the loop below handles each combatant
							// once per cast.
							if (C.CombatObject != null && !Victims.Contains(C.CombatObject))
							{
								Victims.Add(C.CombatObject);
							}
						}
						// For each victim, the player fires the generic, flaming and freezing
						// weapon trigger events with a random direction, then makes a fire attack.
						// A second fire attack follows if the first did not kill.
						foreach (Actor P in Victims)
						{
							Player.FireEvent(new ActorEvent("GenericWeaponTrigger", "Cell", P.CurrentCell,"Direction",Rules.GetRandomDirection()));
							Player.FireEvent(new ActorEvent("FlamingWeaponTrigger", "Cell", P.CurrentCell,"Direction",Rules.GetRandomDirection()));
							Player.FireEvent(new ActorEvent("FreezingWeaponTrigger", "Cell", P.CurrentCell,"Direction",Rules.GetRandomDirection()));
							Player.pPhysics.AttackActor(null, P, 0, null, "Fire", 0);
							if (!P.Dead)
							{
								Player.pPhysics.AttackActor(null, P, 0, null, "Fire", 0);
							}
							if (!P.Dead)
							{
								if (FrozenFireball)
								{
									P.ApplyEffect(new QualeVel.Parts.Frozen(2));
									P.GetPart<QualeVel.Parts.Combat>().Health -= Rules.Random(1, 2);
								}
							}
						}
						Player.PlaySpriterAnimation("blockhead/staff_attack");
						Player.pPhysics.bActed = true;
						// The slot is cleared here because this path returned early. InventoryItem
						// is read when the direction is chosen.
						if (InventoryItem)
							AdventureController.Controller.ItemSlot = string.Empty;
					};
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).OnCancelled += delegate()
					{
						// On cancel, an item that is not from the slot plays a particle carrying
						// its image from the cell centre to the player's position, 32 higher,
						// tagged "Consumable:FireballScroll". An inventory item keeps its slot.
						if (!InventoryItem)
						{
							QualeVel.Particles.ParticleManager.AddSpliner(ActorFactory.Factory.Blueprints[Item].GetTag("Image", string.Empty), new Vector3(Player.CurrentCell.Center.x, Player.CurrentCell.Center.y + 32, 5), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32, 5), 0.85f + (Rules.Random(1, 5) / 10f), "CollectLog", 1f, "Consumable:FireballScroll");
						}
					};
					AdventureController.Controller.Views.SetView("TargetedAbility");
					return false;
				}
				if (Item == "PotteryScroll")
				{
					// Every non-player combatant within 7 that has no BossDoor part is destroyed
					// and replaced by the first actor generated from the ScrollTransmuteJars
					// encounter. Then up to 3 more such actors go into unoccupied cells within 4.
					foreach (QualeVel.Cell C in Player.CurrentCell.GetAdjacentCells(7, false))
					{
						if (C.CombatObject != null && !C.CombatObject.IsPlayer() && !C.CombatObject.HasPart("BossDoor"))
						{
							C.CombatObject.Destroy();
							C.AddActor(QualeVel.EncounterManager.Encounters["ScrollTransmuteJars"].Generate()[0]);
						}
					}
					int AddedJars = 0;
					foreach (QualeVel.Cell C in Player.CurrentCell.GetAdjacentCells(4, false))
					{
						if (C.IsUnoccupied())
						{
							C.AddActor(QualeVel.EncounterManager.Encounters["ScrollTransmuteJars"].Generate()[0]);
							AddedJars++;
							if (AddedJars >= 3)
							{
								break;
							}
						}
					}
					Player.PlaySound("Frozen");
					AdventureController.Controller.Views.SetView("Dungeon");
				}
				if (Item == "IdentityCrisisPotion")
				{
					AdventureController.Controller.SelectDefaultMelee();
					AdventureController.Controller.Views.SetView("Blank");
					List<BaseAdventuringAbility> AbilityPool = new List<BaseAdventuringAbility>();
					List<BaseAdventuringAbility> UltimateAbilityPool = new List<BaseAdventuringAbility>();
					AbilityPool.Add(new ClassArcherAbilityShootArrow());
					AbilityPool.Add(new ClassArcherAbilityRoll());
					AbilityPool.Add(new ClassArcherAbilityPiercingShot());
					AbilityPool.Add(new ClassThiefAbilityJuke());
					AbilityPool.Add(new ClassThiefAbilityHideInShadows());
					AbilityPool.Add(new ClassThiefAbilityFireTrap());
					AbilityPool.Add(new ClassWarriorActivatedCleave());
					AbilityPool.Add(new ClassWarriorCharge());
					AbilityPool.Add(new ClassWarriorShieldWall());
					AbilityPool.Add(new ClassWizardMagicMissile());
					AbilityPool.Add(new ClassWizardTeleport());
					AbilityPool.Add(new ClassWizardSummonYeti());
					AbilityPool.Add(new ClassVampireAbilityDrainLife());
					AbilityPool.Add(new ClassVampireAbilityCapeSpin());
					AbilityPool.Add(new ClassVampireAbilityEnthrall());
					UltimateAbilityPool.Add(new ClassArcherAbilityMagicArrow());
					UltimateAbilityPool.Add(new ClassThiefAbilityBackstab());
					UltimateAbilityPool.Add(new ClassWarriorDervish());
					UltimateAbilityPool.Add(new ClassWizardFireball());
					UltimateAbilityPool.Add(new ClassVampireAbilityDecapitate());
					// Slots 1 to 3 draw from the 15 regular abilities, and RemoveAt stops repeats,
					// so 12 remain after the third draw. Slot 4 draws from the 5 ultimates, and
					// slot 0 is left alone. Each new ability takes the level of the one it
					// replaces.
					for (int i = 1; i <= 4; i++)
					{
						int OldLevel = AdventureController.Controller.PlayerClass._Abilites[i].Level;
						if (i == 4)
						{
							// Ultimate ability
							int NewAbility = Rules.Random(0, UltimateAbilityPool.Count - 1);
							AdventureController.Controller.PlayerClass._Abilites[i] = UltimateAbilityPool[NewAbility];
							AdventureController.Controller.PlayerClass._Abilites[i].Level = OldLevel;
						}
						else
						{
							int NewAbility = Rules.Random(0, AbilityPool.Count - 1);
							AdventureController.Controller.PlayerClass._Abilites[i] = AbilityPool[NewAbility];
							AdventureController.Controller.PlayerClass._Abilites[i].Level = OldLevel;
							AbilityPool.RemoveAt(NewAbility);
						}
					}
					// FinalizeAbilities runs only after all four slots change, and the Dungeon
					// view is rebuilt before the switch back to it.
					AdventureController.Controller.PlayerClass.FinalizeAbilities();
					ViewManager.Manager["Dungeon"].Recreate();
					ViewEffects.ShakeView();
					Player.CurrentCell.PlayOneoffAnimation("blockhead/smoke_puff", 0f, new Vector3(0, -24, -100));
					Player.PlaySound("poof");
					AdventureController.Controller.Views.SetView("Dungeon");
				}
				if (Item == "ScrollSummoning")
				{
					// Summons 2 or 3 copies of one encounter rolled from a difficulty-based list.
					// Any difficulty other than Easy or Hard uses the SAVAGE list.
					int SummonCount = Rules.Random(2, 3);
					string EncName;
					if (Rules.GetDifficulty() == "Easy")
					{
						EncName = QualeVel.EncounterManager.RollOneFrom("SummoningScroll_EASY");
					}
					else if (Rules.GetDifficulty() == "Hard")
					{
						EncName = QualeVel.EncounterManager.RollOneFrom("SummoningScroll_HARD");
					}
					else
					{
						EncName = QualeVel.EncounterManager.RollOneFrom("SummoningScroll_SAVAGE");
					}
					Cell[] Cells = Wintellect.PowerCollections.Algorithms.RandomShuffle<Cell>(Player.CurrentCell.GetAdjacentCells(2));
					// Each pass places at most one non-hostile actor, at the first walkable,
					// unoccupied cell in the shuffled list of cells within 2.
					for (int i = 0; i < SummonCount; i++)
					{
						foreach (Cell C in Cells)
						{
							if (C.IsWalkable() && C.IsUnoccupied())
							{
								Actor A = C.AddActor(EncName);
								A.SetHostile(false);
								iTween.ScaleFrom(A.pPhysics.Skeleton.SkeletonRoot, new Vector3(0, 0, 1), 2f);
								C.PlayOneoffAnimation("blockhead/smoke_puff", 0f, new Vector3(0, -54, -100));
								break;
							}
						}
					}
					Player.PlaySound("teleport");
					AdventureController.Controller.Views.SetView("Dungeon");
				}
				if (Item == "ScrollEnthrallment")
				{
					// Makes adjacent combatants that are neither the player nor a boss
					// non-hostile.
					foreach (QualeVel.Cell C in Player.CurrentCell.GetAdjacentCells())
					{
						if (C.CombatObject != null && !C.CombatObject.IsPlayer() && !C.CombatObject.IsBoss())
						{
							C.CombatObject.SetHostile(false);
						}
					}
					Player.PlaySound("Enthrall");
					AdventureController.Controller.Views.SetView("Dungeon");
				}
				if (Item == "ScrollWonder")
				{
					// Places Random(8, 12) random features through Place. Each one that is placed
					// grows in from zero scale with a smoke puff, and a null result is skipped.
					string MonName = AdventureController.GetRandomMonster();
					int Count = Rules.Random(8, 12);
					Cell[] Cells = Wintellect.PowerCollections.Algorithms.RandomShuffle<Cell>(Player.CurrentCell.GetAdjacentCells(16));
					for (int i = 0; i < Count; i++)
					{
						Actor A = AdventureController.Controller.Place(AdventureController.GetRandomFeature(), 1);
						if (A != null)
						{
							A.CurrentCell.PlayOneoffAnimation("blockhead/smoke_puff", 0f, new Vector3(0, -54, -100));
							iTween.ScaleFrom(A.pPhysics.Skeleton.SkeletonRoot, new Vector3(0, 0, 1), 2f);
						}
					}
					Player.PlaySound("poof");
					Player.PlaySound("WindChimes1");
					AdventureController.Controller.Views.SetView("Dungeon");
					ViewEffects.ShakeView();
				}
				// Like the fireball, this returns early and finishes in the OnSelected callback.
				// InventoryItem is copied into bInventoryItem at use time, so both callbacks see
				// the value from when the scroll was used.
				if (Item == "TeleportScroll")
				{
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).Shape = TargetedAbilityShape.Cell;
					bool bInventoryItem = InventoryItem;
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).OnSelected += delegate(int x, int y)
					{
						Cell NewCell = AdventureController.Controller.CurrentMap.Cells[x, y];
						// A missing, occupied or unwalkable cell shows a banner and returns,
						// leaving the slot and the current view as they are.
						if (NewCell == null || NewCell.CombatObject != null || !NewCell.IsWalkable())
						{
							ViewEffects.FloatingBannerText("You can only teleport to visible, empty tiles.");
							return;
						}
						if (NewCell != null && NewCell.CombatObject == null && NewCell.Wall == 0)
						{
							NewCell.AddActor(AdventureController.Controller.Player);
							AdventureController.Controller.Player.pPhysics.HurryWalk();
							NewCell.CenterCamera();
							AdventureController.Controller.Player.PlaySound("teleport");
							AdventureController.Controller.Player.FireEvent("AfterWizardTeleport");
							iTween.ScaleFrom(Player.pPhysics.Skeleton.SkeletonRoot, new Vector3(0, 0, 1), 0.5f);
							Player.CurrentCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0f, new Vector3(0, -54, -100));
						}
						if (bInventoryItem)
							AdventureController.Controller.ItemSlot = string.Empty;
						AdventureController.Controller.Views.SetView("Dungeon");
					};
					(AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility).OnCancelled += delegate()
					{
						if (!bInventoryItem)
						{
							QualeVel.Particles.ParticleManager.AddSpliner(ActorFactory.Factory.Blueprints[Item].GetTag("Image", string.Empty), new Vector3(Player.CurrentCell.Center.x, Player.CurrentCell.Center.y + 32, 5), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32, 5), 0.85f + (Rules.Random(1, 5) / 10f), "CollectLog", 1f, "Consumable:TeleportScroll");
						}
					};
					AdventureController.Controller.Views.SetView("TargetedAbility");
					return false;
				}
				// Scans every cell of the map and makes visible each one holding an actor whose
				// blueprint has a Chest tag.
				if (Item == "TreasureFindScroll")
				{
					AdventureController.Controller.Player.PlaySound("teleport");
					for (int x = 0; x < AdventureController.Controller.CurrentMap.Width; x++)
						for (int y = 0; y < AdventureController.Controller.CurrentMap.Height; y++)
							foreach (Actor A in AdventureController.Controller.CurrentMap.Cells[x, y].Actors)
								if (A.GetBlueprint().Tags.ContainsKey("Chest"))
									AdventureController.Controller.CurrentMap.Cells[x, y].Visible = true;
					Manager.SetView("Dungeon");
				}
				// Targeted scrolls never get here. An inventory item with more than one use left
				// loses a use and its Dungeon label is rewritten, so UsesLeft 3 becomes 2 and
				// shows "<name> (2 sips)". At 1 or less, the slot is emptied. A failed label
				// lookup is only logged.
				if (InventoryItem)
				{
					if (AdventureController.Controller.UsesLeft > 1)
					{
						AdventureController.Controller.UsesLeft--;
						try
						{
							(ViewManager.Manager["Dungeon"]["ItemButton"]["Item"]["ItemText"] as ViewLabel).Text = ActorFactory.Factory.Blueprints[Item].GetTag("DisplayName", string.Empty) + " (" + AdventureController.Controller.UsesLeft + " sips)";
						}
						catch (System.Exception e)
						{
							Debug.Log("Error in alchemical uses " + e.ToString());
						}
					}
					else
					{
						AdventureController.Controller.ItemSlot = string.Empty;
					}
				}
				return false;
			}
			if (Command == "Discard")
			{
				if (InventoryItem)
					AdventureController.Controller.ItemSlot = string.Empty;
				// At LuckyCoinState 1, an id containing "Potion" spawns loot from the potion jar
				// table and any other id from the scroll table. Otherwise SpawnLoot is called with
				// 3. For inventory items the slot is cleared first.
				if (LuckyCoinState == 1)
				{
					if (Item.Contains("Potion"))
					{
						AdventureController.Controller.SpawnLoot(AdventureController.Controller.Player.CurrentCell, 0, "Table:JarContents_Potions");
					}
					else
					{
						AdventureController.Controller.SpawnLoot(AdventureController.Controller.Player.CurrentCell, 0, "Table:JarContents_Scrolls");
					}
				} else
				{
					AdventureController.Controller.SpawnLoot(AdventureController.Controller.Player.CurrentCell, 3);
				}
				Manager.SetView("Dungeon");
				return false;
			}
			if (Command == "Keep")
			{
				// A found item replaces whatever is in the slot, and if the slot wasn't empty,
				// SpawnLoot with 3 runs at the player's cell first. An inventory item is already
				// in the slot, so Keep only closes the dialog.
				if (!InventoryItem)
				{
					if (AdventureController.Controller.ItemSlot != string.Empty)
						AdventureController.Controller.SpawnLoot(AdventureController.Controller.Player.CurrentCell, 3);
					AdventureController.Controller.ItemSlot = Item;
				}
				Manager.SetView("Dungeon");
				return false;
			}
			return true;
		}
	}
}
