/*
 * Grants a random blessing when the player bumps it while it is still active. Its cell becomes a
 * column, so it is bumped and not entered. After each bump, 0.3 seconds pass, and then a draw from
 * 1 to 9 picks the outcome: loot, fire or ice around the player, a full heal, jars, companions, a
 * blink, XP or a chest. Place scatters companion and jar blueprints around the player. Holding the
 * AccessorymodGodKey part allows a second bump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class Shrine : IPart
	{
		/// <summary>
		/// When bTriggered is set, the shrine is spent and ignores further bumps. KeyTriggered
		/// records that the key's extra use has been taken.
		/// </summary>
		public bool bTriggered;
		public bool KeyTriggered;
		
		public Shrine() : base()
		{
		}


		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "PlayerBumpingCell");
			Object.RegisterPartEvent(this, "EnteredCell");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "EnteredCell")
			{
				// Marks the shrine's own cell as a column when it is placed, so actors bump into
				// it rather than stepping onto it.
				this.ParentObject.CurrentCell.Wall = (int)Cell.WallType.Column;
				return true;
			}
			
			if (E.ID == "PlayerBumpingCell")
			{
				if (!bTriggered)	
				{
					// Drums plays on every accepted bump, including the key's first one.
					ParentObject.PlaySound("Drums");
					if (Player.HasPart("AccessorymodGodKey"))
					{
						// With the key, the first bump sets only KeyTriggered and leaves the
						// shrine active. The second bump grants another blessing and then freezes
						// the idle animation.
						if (!this.KeyTriggered)
						{
							ParentObject.PlaySpriterAnimation("shrine/shrine_deactivate");
							this.KeyTriggered = true;
						}
						else
						{
							this.bTriggered = true;
							ParentObject.PlaySpriterAnimation("shrine/shrine_deactivate");
							ParentObject.SetLongProperty("FreezeIdle",1);
						}
					}
					else
					{
						this.bTriggered = true;
						ParentObject.PlaySpriterAnimation("shrine/shrine_deactivate");
						ParentObject.SetLongProperty("FreezeIdle",1);
					}
					
					// The outcome runs inside this delegate, 0.3 seconds after the deactivation
					// animation starts.
					Player.After(0.3f,delegate
					{
						Boolean bBuff = false;
						// Each value from 1 to 9 has its own branch; only one value is drawn, so
						// only one branch runs.
						int rand = Rules.Random(1,9);
						if (rand == 1)
						{
							ViewEffects.FloatingBannerText("Your prayers are answered with the wealth of ages.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							// Loot is spawned at the shrine's cell, passing 15 and "Shrine" to
							// SpawnLoot.
							AdventureController.Controller.SpawnLoot(this.ParentObject.CurrentCell,15,"Shrine");
						}
						if (rand == 2)
						{
							ViewEffects.FloatingBannerText("Your prayers are answered with vengeful flames.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							// The cells are centred on the player, not the shrine. Every cell gets
							// flames, and only non-player combatants take 6 to 9 damage.
							foreach (Cell c in Player.CurrentCell.GetAdjacentCells(7))
							{
								c.Flames(Rules.Random(10,100)/100.0f);
								if (c.CombatObject != null && !c.CombatObject.IsPlayer())
								{
									c.CombatObject.GetPart<Combat>().Health -= Rules.Random(6,9);
								}
							}
							Player.PlaySound("Blast1");
						}
						if (rand == 3)
						{
							ViewEffects.FloatingBannerText("Your prayers are answered with the wintry tides.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							foreach (Cell c in Player.CurrentCell.GetAdjacentCells(7))
							{
								c.PlayOneoffAnimation("spells/groundice",Rules.Random(10,100)/100.0f,new UnityEngine.Vector3(0,0,-50));
								if (c.CombatObject != null && !c.CombatObject.IsPlayer())
								{
									// Frozen(11) goes on each non-player combatant in range; the
									// player is skipped.
									c.CombatObject.ApplyEffect(new Frozen(11));
								}
							}
							Player.PlaySound("Crystal1");
						}
						if (rand == 4)
						{
							ViewEffects.FloatingBannerText("Your prayers are answered with divine convalescence.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							// Health is set to _MaxHealth and stamina to MaxStamina. This is the
							// only branch that sets bBuff.
							Player.GetPart<Combat>().Health = Player.GetPart<Combat>()._MaxHealth;
							AdventureController.Controller.Stamina = AdventureController.Controller.MaxStamina;
							bBuff = true;
						}
						if (rand == 5)
						{
							ViewEffects.FloatingBannerText("Your prayers are answered with the wonder of pottery.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							foreach (Cell c in Player.CurrentCell.GetAdjacentCells(7))
							{
								// Non-player combatants within 7 cells, except those with a
								// BossDoor part, are destroyed and replaced by the first actor
								// from the ScrollTransmuteJars encounter.
								if (c.CombatObject != null && !c.CombatObject.IsPlayer() && !c.CombatObject.HasPart("BossDoor"))
								{
									c.CombatObject.Destroy();
									c.AddActor(EncounterManager.Encounters["ScrollTransmuteJars"].Generate()[0]);
								}
							}
							int ExtraJars = 0;
							// Then up to 3 more jars go on unoccupied cells within radius 4;
							// ExtraJars stops it at 3 even when more cells are free.
							foreach (Cell c in Player.CurrentCell.GetAdjacentCells(4))
							{
								if (c.IsUnoccupied())
								{
									c.AddActor(EncounterManager.Encounters["ScrollTransmuteJars"].Generate()[0]);
									ExtraJars++;
									if (ExtraJars >= 3)
									{
										break;
									}
								}
							}
							Player.PlaySound("Frozen");
						}
						if (rand == 6)
						{
							// A second draw from 1 to 4 picks the group: slimes, spiders, frogs or
							// goats.
							int CompanionRoll = Rules.Random(1,4);
							if (CompanionRoll == 1)
							{
								ViewEffects.FloatingBannerText("Your prayers are answered with slimy companionship!",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
								// Savage is checked through the difficulty string before the enum
								// checks. The final else also places the Savage set, so any
								// difficulty that is not Easy or Hard gets it too.
								if (Rules.GetDifficulty() == "Savage")
								{
									Place(Rules.Random(1,2),"BabyYellowSlime_SAVAGE");
									Place(Rules.Random(1,2),"BigYellowSlime_SAVAGE");
									Place(Rules.Random(1,2),"BabyBlueSlime_SAVAGE");
									Place(Rules.Random(1,2),"BigBlueSlime_SAVAGE");
									Place(Rules.Random(0,2),"BabyRedSlime_SAVAGE");
									Place(Rules.Random(0,2),"BigRedSlime_SAVAGE");
									Place(Rules.Random(0,2),"BabyBlackSlime_SAVAGE");
									Place(Rules.Random(0,2),"BigBlackSlime_SAVAGE");
									Place(Rules.Random(0,1),"BabyPurpleSlime_SAVAGE");
									Place(Rules.Random(0,1),"BigPurpleSlime_SAVAGE");
									Place(Rules.Random(0,1),"BabyIceSlime_SAVAGE");
									Place(Rules.Random(0,1),"BigIceSlime_SAVAGE");
								}
								else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
								{
									Place(Rules.Random(1,2),"BabyYellowSlime_EASY");
									Place(Rules.Random(1,2),"BigYellowSlime_EASY");
									Place(Rules.Random(1,2),"BabyBlueSlime_EASY");
									Place(Rules.Random(1,2),"BigBlueSlime_EASY");
									Place(Rules.Random(0,2),"BabyRedSlime_EASY");
									Place(Rules.Random(0,2),"BigRedSlime_EASY");
									Place(Rules.Random(0,2),"BabyBlackSlime_EASY");
									Place(Rules.Random(0,2),"BigBlackSlime_EASY");
									Place(Rules.Random(0,1),"BabyPurpleSlime_EASY");
									Place(Rules.Random(0,1),"BigPurpleSlime_EASY");
									Place(Rules.Random(0,1),"BabyIceSlime_EASY");
									Place(Rules.Random(0,1),"BigIceSlime_EASY");
								}
								else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Hard)
								{
									Place(Rules.Random(1,2),"BabyYellowSlime_HARD");
									Place(Rules.Random(1,2),"BigYellowSlime_HARD");
									Place(Rules.Random(1,2),"BabyBlueSlime_HARD");
									Place(Rules.Random(1,2),"BigBlueSlime_HARD");
									Place(Rules.Random(0,2),"BabyRedSlime_HARD");
									Place(Rules.Random(0,2),"BigRedSlime_HARD");
									Place(Rules.Random(0,2),"BabyBlackSlime_HARD");
									Place(Rules.Random(0,2),"BigBlackSlime_HARD");
									Place(Rules.Random(0,1),"BabyPurpleSlime_HARD");
									Place(Rules.Random(0,1),"BigPurpleSlime_HARD");
									Place(Rules.Random(0,1),"BabyIceSlime_HARD");
									Place(Rules.Random(0,1),"BigIceSlime_HARD");
								}
								else
								{
									Place(Rules.Random(1,2),"BabyYellowSlime_SAVAGE");
									Place(Rules.Random(1,2),"BigYellowSlime_SAVAGE");
									Place(Rules.Random(1,2),"BabyBlueSlime_SAVAGE");
									Place(Rules.Random(1,2),"BigBlueSlime_SAVAGE");
									Place(Rules.Random(0,2),"BabyRedSlime_SAVAGE");
									Place(Rules.Random(0,2),"BigRedSlime_SAVAGE");
									Place(Rules.Random(0,2),"BabyBlackSlime_SAVAGE");
									Place(Rules.Random(0,2),"BigBlackSlime_SAVAGE");
									Place(Rules.Random(0,1),"BabyPurpleSlime_SAVAGE");
									Place(Rules.Random(0,1),"BigPurpleSlime_SAVAGE");
									Place(Rules.Random(0,1),"BabyIceSlime_SAVAGE");
									Place(Rules.Random(0,1),"BigIceSlime_SAVAGE");
								}
							}
							if (CompanionRoll == 2)
							{
								ViewEffects.FloatingBannerText("Your prayers are answered with creepy companionship!",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
								if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
								{
									Place(Rules.Random(2,4),"BabySpider_EASY");
									Place(Rules.Random(2,3),"PoisonSpider_EASY");
									Place(Rules.Random(1,3),"VoiderSpider_EASY");
									Place(Rules.Random(1,2),"IceSpider_EASY");
								}
								else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Hard)
								{	
									Place(Rules.Random(2,4),"BabySpider_HARD");
									Place(Rules.Random(2,3),"PoisonSpider_HARD");
									Place(Rules.Random(1,3),"VoiderSpider_HARD");
									Place(Rules.Random(1,2),"IceSpider_HARD");
								}
								else
								{
									Place(Rules.Random(2,4),"BabySpider_SAVAGE");
									Place(Rules.Random(2,3),"PoisonSpider_SAVAGE");
									Place(Rules.Random(1,3),"VoiderSpider_SAVAGE");
									Place(Rules.Random(1,2),"IceSpider_SAVAGE");
								}
							}
							if (CompanionRoll == 3)
							{
								ViewEffects.FloatingBannerText("Your prayers are answered with the companionship of frogs!",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
								if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
								{
									Place(Rules.Random(4,6),"Frog_EASY");
									Place(Rules.Random(1,2),"PurpleFrog_EASY");
								}
								else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Hard)
								{	
									Place(Rules.Random(4,6),"Frog_HARD");
									Place(Rules.Random(1,2),"PurpleFrog_HARD");
								}
								else
								{
									Place(Rules.Random(4,6),"Frog_SAVAGE");
									Place(Rules.Random(1,2),"PurpleFrog_SAVAGE");
								}
							}
							if (CompanionRoll == 4)
							{
								ViewEffects.FloatingBannerText("Your prayers are answered with the companionship of goats!",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
								if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
								{
									Place(Rules.Random(6,8),"GoatfolkMauler_EASY");
									Place(1,"BizGoatfolk_EASY");
								}
								else if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Hard)
								{	
									Place(Rules.Random(6,8),"GoatfolkMauler_HARD");
									Place(1,"BizGoatfolk_HARD");
								}
								else
								{
									Place(Rules.Random(6,8),"GoatfolkMauler_SAVAGE");
									Place(1,"BizGoatfolk_SAVAGE");
								}
							}
						}
						if (rand == 7)
						{
							ViewEffects.FloatingBannerText("Your prayers are rebuffed. Be gone from this place!",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							// Calls ArmormodBlinking.BlinkObject on the player with 32; this
							// branch gives no reward.
							ArmormodBlinking.BlinkObject(Player,32);
						}
						if (rand == 8)
						{
							ViewEffects.FloatingBannerText("Your prayers are answered with the wisdom of ages.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							
							// The main camera projects the shrine's world position to the screen,
							// and the UI camera turns that back into world space. The stars start
							// over the shrine and fly in UI space to the XP bar.
							UnityEngine.Vector3 ScreenPoint = UnityEngine.GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>().WorldToScreenPoint(this.ParentObject.pPhysics.Position);
							UnityEngine.Vector3 StarStart = UnityEngine.GameObject.Find("_UICamera").GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(ScreenPoint);
							UnityEngine.Vector3 XPBarPosition = ViewManager.Manager.GetView<ViewDungeon>()["XPBar"]["Frame"].Elements["ButtonFace"].transform.position;
							// The eight stars are only visual; the XP grant of 110 to 250 happens
							// once, right after the loop.
							for (int i = 0; i < 8; i++)
							{
								QualeVel.Particles.ParticleManager.AddSplinerUnhinged("AdventureUIAtlas1,BigStar",StarStart,XPBarPosition,0.75f,"Ping",0.0f);
							}
							AdventureController.Controller.GrantXP(Rules.Random(110,250));
						}
						if (rand == 9)
						{
							ViewEffects.FloatingBannerText("Your prayers have been answered with the joy of loot.",UnityEngine.Color.white,new UnityEngine.Color(220/255f,1f,1f));
							bool bPlaced = false;
							// Searches rings of radius 1 to 7 around the shrine and puts one chest
							// in the first walkable cell that has no combatant. If none is found,
							// no chest appears, but the coin sound still plays.
							for (int i = 1; i < 8 && !bPlaced; i++)
							{
								foreach (Cell c in this.ParentObject.CurrentCell.GetAdjacentCells(i))
								{
									if (c.IsWalkable() && c.CombatObject == null)
									{
										c.AddActor("Chest");
										bPlaced = true;
										break;
									}
								}
							}
							Player.PlaySound("Coin");
						}
						if (bBuff)
						{
							// The end animation is chained through the start animation's
							// completion callback.
							Player.PlayOneoffOverlayAnimation("buff animation/buff_animation_start",0.0f,new UnityEngine.Vector3(0,0,-50),delegate
							{
								UnityEngine.Debug.Log("BuffEnd");
								Player.PlayOneoffOverlayAnimation("buff animation/buff_animation_end",0.4f,new UnityEngine.Vector3(0,40,20));
							},false,false);
						}
					});
				}
				return true;
			}
			
			return true;
		}
		
		/// <summary>
		/// Places up to n actors of a blueprint on shuffled, fully empty cells within 7 of the
		/// player; if empty cells run out, fewer are placed.
		/// </summary>
		public void Place(int n, string Blueprint, bool bInitial = true)
		{
			List<Cell> Cells = Player.CurrentCell.GetAdjacentCells(7);
			Cell[] ShuffledCells = Algorithms.RandomShuffle(Cells);
			// A blueprint tagged SpecialJar gets a bonus copy with a chance of the JARS upgrade
			// level times 20 percent. For example, level 2 succeeds when the 1-100 roll is at most
			// 40. The recursive call passes bInitial false, so bonuses cannot chain.
			if (bInitial && ActorFactory.Factory.Blueprints[Blueprint].HasTag("SpecialJar"))
			{
				int bonusPercentage = Rules.GetUpgradeLevel("JARS") * 20;
				if (Rules.Random(1,100) <= bonusPercentage)
				{
					Place(1,Blueprint,false);
				}
			}
			foreach (Cell c in ShuffledCells)
			{
				if (c.IsReallyEmpty())
				{
					c.AddActor(ActorFactory.CreateActor(Blueprint));
					// The count is checked only after a placement, so an n of 0 still places one
					// actor.
					n--;
					if (n <= 0)
					{
						break;
					}
				}
			}
		}
	}
}
