/*
 * Holds an actor's damage range and health and handles everything that follows a change in health.
 * The Damage string sets LowDamage and HighDamage, and GetDamage rolls within them. The Health
 * setter is the main path. A drop in health passes through shields, invulnerability, stone health
 * and BeforeTakeDamage before it is applied. Health at zero or below spawns rewards for
 * non-players, fires the death events, updates the kill counters and destroys the actor. Otherwise
 * the hearts are redrawn and the damage is shown floating. Nothing is drawn until ObjectCreated,
 * which also fixes _MaxHealth at the health set before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QualeVel.Particles;

namespace QualeVel.Parts
{
	public class Combat : IPart
	{
		public int StaminaReward;
		public string[] DamageLevels = new string[1];
		public string ExtraReward = string.Empty;
		/// <summary>
		/// Shared by every Combat instance, and only increased, in the death branch of Health.
		/// </summary>
		static public int AlliesKilledThisTurn = 0, KilledThisTurn = 0, KilledThisDungeon = 0;
		public int _DamageBonus = 0;
		public int ZeroStart = 0;
		
		public int LowDamage = 0;
		public int HighDamage = 0;
		public string PlayerHealOnDamage;

		/// <summary>
		/// Cached display values. Update redraws the damage tick only when these differ from what
		/// the controller reports now.
		/// </summary>
		public int LastLowDamage = -1;
		public int LastHighDamage = -1;

		public int _HealthType = 0;
		public int _StoneHealth = 0;
		public int _MaxHealth = 0;
		public int _Health = 0;

		/// <summary>
		/// Set by ObjectCreated. Until then UpdateHearts returns at once, so setting health early
		/// draws nothing.
		/// </summary>
		private bool Created = false;


		private List<string> HeartBones = new List<string>();

		public Combat()
		{
			
		}

		public int DamageBonus
		{
			get
			{
				return _DamageBonus;
			}
			set
			{
				_DamageBonus = value;
			}
		}

		/// <summary>
		/// The text "low-high" sets the range directly: "3-5" gives 3 to 5, and any parts after the
		/// second are ignored. Any other text is a comma list whose first entry is a level: "2"
		/// gives 8 to 12 (times 4 and times 6). Convert.ToInt32 throws if a part is not a number.
		/// </summary>
		public string Damage
		{
			set
			{
				if (value.Contains('-'))
				{
					string[] Split = value.Split('-');
					LowDamage = Convert.ToInt32(Split[0]);
					HighDamage = Convert.ToInt32(Split[1]);
				}
				else
				{
					// ZeroStart becomes 0 only when the first level is "0", because the loop runs
					// only for index 0. Otherwise it stays 1.
					ZeroStart = 1;

					string[] Split = value.Split(',');
					for (int i = 0; i < 1; i++)
					{
						if (i >= Split.Length)
						{
							DamageLevels[i] = "0";

							if (ZeroStart == 1)
							{
								ZeroStart = i;
							}
						}
						else
						{
							if (Split[i] == "0" && ZeroStart == 1)
							{
								ZeroStart = i;
							}
							DamageLevels[i] = Split[i];
						}
					}

					LowDamage = Convert.ToInt32(DamageLevels[0]) * 4;
					HighDamage = Convert.ToInt32(DamageLevels[0]) * 6;
				}
			}
		}
		
		/// <summary>
		/// A DamageMod of exactly 100 returns a fixed 2. Any other value is added to a roll between
		/// LowDamage and HighDamage.
		/// </summary>
		public int GetDamage(int Type, int DamageMod)
		{
			if (DamageMod == 100)
			{
				return 2;
			}

			return Rules.Roll(LowDamage, HighDamage) + DamageMod;
		}
		
		public int HealthType
		{
			set
			{
				_HealthType = value;
				UpdateHearts();
				
			}
			get
			{
				return _HealthType;
			}
		}
		
		/// <summary>
		/// Skips every guard and the death handling in the Health setter. It only stores the value
		/// and redraws.
		/// </summary>
		public void SetHealthForced(int NewValue)
		{
			_Health = NewValue;
			UpdateHearts();
		}
		
		public int StoneHealth
		{
			set
			{
				_StoneHealth = value;
				UpdateHearts();
				
			}
			get
			{
				return _StoneHealth;
			}
		}
		
		public int Health
		{
			set
			{
				// While the controller's IDKFA flag is set, the player ignores every change, heals
				// included.
				if (ParentObject.IsPlayer() && AdventureController.Controller.IDKFA)
				{
					return;
				}

				int OldValue = _Health;

				// Any drop is fully absorbed, and no health or stone health is lost.
				if (value < OldValue && ParentObject.HasEffect("Shielded"))
				{
					ParentObject.FireEvent ("OnShieldProtection");

					return;
				}

				//Invulnerable targets take no damage
				if (value < OldValue && ParentObject.HasTag("Invulnerable"))
				{
					return;
				}

				// Also absorbs the whole drop, and fires TemporaryShieldHit as well.
				if (value < OldValue && ParentObject.HasEffect("TemporaryShielded"))
				{
					ParentObject.FireEvent("TemporaryShieldHit");
					ParentObject.FireEvent ("OnShieldProtection");

					return;
				}

				// An actor already at zero or below ignores further damage. Heals still pass
				// through.
				if (value < OldValue && _Health <= 0)
				{
					Debug.LogWarning("Setting health less than 0 when target is already dead.");
					return;
				}
				
				if (value < OldValue)
				{
					// Stone health absorbs damage first. With Health 10 set to 4 (6 damage) and
					// StoneHealth 8, stone drops to 2 and health stays 10. With StoneHealth 2, the
					// value becomes 6 and stone drops to 0.
					int TakenDamage = OldValue - value;
					if (StoneHealth > 0)
					{
						if (StoneHealth >= TakenDamage)
						{
							StoneHealth -= TakenDamage;
							UpdateHearts();
							
							return;
						}
						else
						{
							value += StoneHealth;
							StoneHealth = 0;
							UpdateHearts();
						}
					}

					if (value >= OldValue)
					{
						return;
					}
					
					// Carries the damage left after stone health. If a handler returns false, the
					// hit is cancelled, but any stone health used above stays spent.
					ActorEvent E = new ActorEvent("BeforeTakeDamage", "Damage", OldValue - value);

					if (!ParentObject.FireEvent(E))
					{
						return;
					}

					if (!ParentObject.IsPlayer())
					{
						// Only damage to non-players is reported to the Player.
						Player.FireEvent(new ActorEvent("DealtDamage", "Damage", OldValue - value, "Target", ParentObject));
					}
				}
				
				_Health = value;
				// Only the player is capped at _MaxHealth. Other actors can be healed above it.
				if (ParentObject.IsPlayer() && _Health > _MaxHealth)
				{
					_Health = _MaxHealth;
				}

				if (_Health <= 0)
				{
					if (!ParentObject.IsPlayer())
					{
						// The base is StaminaReward. If the player has WeaponmodRousing, a roll
						// from 1 to 100 of at most 20 adds one more. Each unit sends one star
						// toward the player and, unless NoLoot is set, another toward the XP bar.
						int Amount = StaminaReward;
						if (Player.HasPart("WeaponmodRousing") && Rules.Random(1, 100) <= 20)
						{
							Amount += 1;
						}

						for (int i = 0; i < Amount; i++)
						{
							//Spawn the drop
							ParticleManager.AddSpliner("AdventureUIAtlas1,stamina_star_drop", new Vector3(ParentObject.pPhysics.Position.x, ParentObject.pPhysics.Position.y + 32f, 5f), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32f, 5f), 1f, "Ping", 0f, null, default(Color), true);
						 
							// Turns the monster's world position into a screen point and then into
							// the UI camera's space, so the star starts over the monster on the UI
							// layer.
							Vector3 ScreenPos = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(ParentObject.pPhysics.Position);
							Vector3 UIScreenPos = GameObject.Find("_UICamera").GetComponent<Camera>().ScreenToWorldPoint(ScreenPos);

							Vector3 TargetPosition = ViewManager.Manager.GetView<ViewDungeon>()["XPBar"]["Frame"].Elements["ButtonFace"].transform.position;

							if (!ParentObject.HasTag("NoLoot") && !ParentObject.HasProperty("NoLoot"))
							{
								ParticleManager.AddSplinerUnhinged("AdventureUIAtlas1,BigStar", UIScreenPos, TargetPosition, 0.75f, "Ping", 0);
							}
						}
						
						//Spawn the loot
						string SoundType = "Monster";

						if (ParentObject.HasTag("AlwaysHeart"))
						{
							SoundType = "AlwaysHeart";
						}

						if (!ParentObject.HasTag("NoLoot") && !ParentObject.HasProperty("NoLoot"))
						{
							// SpawnLoot is given the base StaminaReward, not the Amount that may
							// include the extra point.
							AdventureController.Controller.SpawnLoot(ParentObject.CurrentCell, StaminaReward, SoundType);
						}

						if (this.ExtraReward == "Scroll")
						{
							AdventureController.Controller.SpawnLoot(ParentObject.CurrentCell, 0, "Table:JarContents_Scrolls");
						}
					}
					else
					{
						UpdateHearts();
					}

					// Returning false stops here. The rewards above have already been given, and
					// the actor stays alive with health at zero or below, so the check above then
					// blocks further damage.
					if (!ParentObject.FireEvent("OnDeadlyDamage"))
					{
						return;
					}

					if (!ParentObject.IsPlayer())
					{
						Player.FireEvent(new ActorEvent("ActorDying", "Actor", ParentObject));
					}

					// BeforeDeath and AfterDeath only run when CheckBeforeDeath passes. If it
					// fails, the actor still dies below, without them.
					if (ParentObject.FireEvent("CheckBeforeDeath"))
					{
						if (!ParentObject.FireEvent("BeforeDeath"))
						{
							//Slapped back alive
							return;
						}
						
						//Die...
						if (!ParentObject.FireEvent("AfterDeath"))
						{
							//Slapped back to life...
							return;
						}
					}

					
					MetricsManager.LogEvent("Monster:Death:" + ParentObject.Blueprint);
					// Hostile deaths always count for the turn, and for the dungeon only on the
					// player's or an ally's turn. Non-hostile, non-player deaths count as allies
					// killed only on the player's own turn.
					if (ParentObject.IsHostile())
					{
						KilledThisTurn += 1;

						if (AdventureController.Controller.IsPlayerOrAllyTurn())
						{
							KilledThisDungeon += 1;
						}
					}
					else if (!ParentObject.IsPlayer() && !ParentObject.IsHostile() && AdventureController.Controller.IsPlayerTurn())
					{
						AlliesKilledThisTurn += 1;
					}

					if (ParentObject.IsPlayer())
					{
						MetricsManager.LogEvent("Player:Death");
						SoundManager.bFadingMusic = true;
					}

					if (ParentObject.IsPlayer())
					{
						// Starts a 3 second close countdown on the controller after the player
						// dies.
						AdventureController.Controller.Closing = true;
						AdventureController.Controller.CloseCountdown = 3.0f;
					}

					ViewEffects.Murder(ParentObject);

					//Slap them away
					ParentObject.Destroy();
					ParentObject.Dead = true;
				}
				else
				{
					// The actor survived. The display is redrawn and, if health fell, the damage
					// is shown.
					UpdateHearts();

					if (_Health < OldValue)
					{
						if (ParentObject.IsPlayer())
						{
							ViewEffects.ShakeView();
						}

						//Damage!
						int DisplayDamage = OldValue - _Health;
						int SpacingAmount = 42;
						int XOffset = 0;
						int TotalHearts = 0;
						int BaseYOffset = 110;

						if (ParentObject.HasTag("HeartOffset"))
						{
							BaseYOffset += Convert.ToInt32(ParentObject.GetBlueprint().GetTag("HeartOffset", string.Empty));
						}

						// Two passes. Pass 0 plays a melting heart at x 0 plus the damage number 1
						// s later. Pass 1 plays a second heart shifted 2 units right, with extra
						// flags. Both sit at y 110, plus the blueprint's HeartOffset tag if there
						// is one.
						TotalHearts = 2;
						
						for (int i = 0; i < TotalHearts; i++)
						{
							
							float Height = 0f;
							
							//Full one!
							if (i % 2 == 0)
							{
								ParentObject.PlayOneoffOverlayAnimation("heart_animation/heart_melting", delay: 0.0f, offset: new Vector3(SpacingAmount * (i / 2) + XOffset + Height, BaseYOffset, -200));
								
								ParentObject.PlayOneoffOverlayText(DisplayDamage.ToString(), delay: 1.0f, offset: new Vector3(SpacingAmount * (i / 2) + XOffset + Height, BaseYOffset, -210));
							}
							else
							{
								ParentObject.PlayOneoffOverlayAnimation("heart_animation/heart_melting", 0.0f, new Vector3(SpacingAmount * ((i - 1) / 2) + XOffset + 2 + Height, BaseYOffset, -200), null, true, false);
							}
						}
					
						// Fires only when health fell and the actor survived.
						ParentObject.FireEvent("OnDamage");
					}
				}
			}
			get
			{
				return _Health;
			}
		}

		public override void Update ()
		{
			if (ParentObject.bDestroyed)
			{
				return;
			}

			// Non-player actors keep a tick on their health bar that marks the player's average
			// displayed damage.
			if (ParentObject.IsPlayer())
			{
				//Player is updated on change through dungeon view
				return;
			}

			if (LastHighDamage != AdventureController.Controller.GetDisplayUpperDamage() || LastLowDamage != AdventureController.Controller.GetDisplayLowerDamage())
			{
				LastLowDamage = AdventureController.Controller.GetDisplayLowerDamage();
				LastHighDamage = AdventureController.Controller.GetDisplayUpperDamage();

				if (!ParentObject.HasTag("NoCombatHearts"))
				{
					float Height = 0f;
					
					if (ParentObject.HasTag("YCellOffset"))
					{
						Height -= Convert.ToInt32(ParentObject.GetBlueprint ().GetTag("YCellOffset", string.Empty));
					}

					if (!ParentObject.pPhysics.Skeleton.HasNamedBone("DamageTick"))
					{
						ParentObject.pPhysics.Skeleton.AddNamedBone("DamageTick", SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,damagetick"), true);
					}

					// The bar is 49 pixels wide. With _MaxHealth 20 and damage 4 to 6, the average
					// is 5 and each pixel is about 0.41 health, so the offset is about 12.2 and
					// the tick sits near x -11.8. The offset is capped at the bar's right end.
					float HealthPerPixel = _MaxHealth / 49f;
					float AverageDamage = (LastLowDamage + LastHighDamage) / 2f;

					float TickOffset = AverageDamage / HealthPerPixel;

					if (TickOffset > 49f)
					{
						TickOffset = 49f;
					}

					ParentObject.pPhysics.Skeleton.NamedBones["DamageTick"].Offset = new Vector3(-24f + TickOffset, -14f + Height, -1.1f);
					ParentObject.pPhysics.Skeleton.NamedBones["DamageTick"].BoneObject.transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
		}

		/// <summary>
		/// The player branch draws only stone hearts, and removes and rebuilds them on every call.
		/// Other actors get a health bar that is built once and then resized.
		/// </summary>
		public void UpdateHearts()
		{
			if (!Created)
			{
				return;
			}

			if (ParentObject.IsPlayer())
			{
				// Removes the "Health*" bones and the stone hearts drawn last time, so only the
				// hearts below are shown. HeartBones only grows.
				List<string> RemovedBones = new List<string>();
				foreach(string S in ParentObject.pPhysics.Skeleton.NamedBones.Keys)
				{
					if (S.StartsWith("Health") || S.StartsWith("Stone_Heart"))
					{
						RemovedBones.Add(S);
					}
				}
				
				foreach (string S in RemovedBones)
				{
					ParentObject.pPhysics.Skeleton.DestroyNamedBone(S);
				}
				
				string Sprite = "AdventureUIAtlas1,StoneHeart";
				string Sprite2 = "AdventureUIAtlas1,StoneHeartHalf";

				// Centres the row by its number of pairs, using integer division. StoneHealth 5
				// gives Doubles 2 and a start of -9. The loop then places Stone_Heart5 at -9,
				// Stone_Heart3 at 8, and a half heart, Stone_Heart1, at 25.
				int Doubles = StoneHealth / 2;
				if (Doubles < 1)
				{
					Doubles = 1;
				}
				
				float XO = -((17 * Doubles) / 2) + 8;
				float Y = 0;
				float Height = 0;

				for(int i = StoneHealth; i > 0; i-= 2)
				{
					if (i >= 2)
					{
						Bone B = ParentObject.pPhysics.Skeleton.AddNamedBone("Stone_Heart" + i, SpriteManager.Instance.CreateSprite(Sprite), true);
						B.Offset = new Vector3(XO, Y - 24 + Height, -5);
					}
					else
					{
						Bone B = ParentObject.pPhysics.Skeleton.AddNamedBone("Stone_Heart" + i, SpriteManager.Instance.CreateSprite(Sprite2), true);
						B.Offset = new Vector3(XO, Y - 24 + Height, -5);
					}

					ParentObject.pPhysics.Skeleton.NamedBones["Stone_Heart" + i].bFlippable = false;
					HeartBones.Add("Stone_Heart" + i);
					
					XO += 17;
				}

				return;
			}
			else
			{
				float Height = 0f;
				
				if (ParentObject.HasTag("YCellOffset"))
				{
					Height -= Convert.ToInt32(ParentObject.GetBlueprint ().GetTag("YCellOffset", string.Empty));
				}

				float Targeting = 0f;

				if (ParentObject.HasTag("NoCombatHearts"))
				{
					return;
				}

				// The Health bone is the marker for the whole bar. Its parts are created only when
				// it is missing, and every bone whose name contains Health is then set not to
				// flip.
				if (!ParentObject.pPhysics.Skeleton.HasNamedBone("Health"))
				{
					ParentObject.pPhysics.Skeleton.AddNamedBone("Health", AssetManager.SmallFontInstance, true);

					ParentObject.pPhysics.Skeleton.AddNamedBone("HealthBackground", SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,monster_health_bg"), true);
					ParentObject.pPhysics.Skeleton.AddNamedBone("HealthBackground", SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,monster_health_bg"), true);
					ParentObject.pPhysics.Skeleton.NamedBones["HealthBackground"].Offset = new Vector3(0, -16 + Height, 0);

					ParentObject.pPhysics.Skeleton.AddNamedBone("HealthLeft", SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,monster_health_fill_end"), true);
					ParentObject.pPhysics.Skeleton.AddNamedBone("HealthRight", SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,monster_health_fill_end_right"), true);
					ParentObject.pPhysics.Skeleton.AddNamedBone("HealthMid", SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,monster_health_fill_middle"), true);
					ParentObject.pPhysics.Skeleton.NamedBones["HealthLeft"].Offset = new Vector3(-24, -16 + Height, -1f + Targeting);
					ParentObject.pPhysics.Skeleton.NamedBones["HealthRight"].Offset = new Vector3(23, -16 + Height, -1f + Targeting);
					ParentObject.pPhysics.Skeleton.NamedBones["HealthMid"].BoneObject.GetComponent<exSprite>().customSize = true;
					ParentObject.pPhysics.Skeleton.NamedBones["HealthMid"].BoneObject.GetComponent<exSprite>().width = 41f;
					ParentObject.pPhysics.Skeleton.NamedBones["HealthMid"].Offset = new Vector3(0f, -16f + Height, -1f + Targeting);
					foreach(string S in ParentObject.pPhysics.Skeleton.NamedBones.Keys)
					{
						if (S.Contains("Health"))
						{
							ParentObject.pPhysics.Skeleton.NamedBones[S].bFlippable = false;
						}
					}
				}

				// The font bone is cleared on every redraw, so no number is ever shown on the bar.
				ParentObject.pPhysics.Skeleton.NamedBones["Health"].BoneObject.GetComponent<exSpriteFont>().text = string.Empty;
				ParentObject.pPhysics.Skeleton.NamedBones["Health"].BoneObject.GetComponent<exSpriteFont>().Commit();

				// Falls back to a full bar when _MaxHealth is 0.
				float Percent = 1.0f;

				if (_MaxHealth != 0)
				{
					Percent = (float)_Health / _MaxHealth;
				}

				// The right cap is shown only at exactly full health, and is blank otherwise.
				if (Percent == 1.0f)
				{
					SpriteManager.Instance.SetSprite(ParentObject.pPhysics.Skeleton.NamedBones["HealthRight"].BoneObject, "AdventureUIAtlas1,monster_health_fill_end_right");
				}
				else
				{
					SpriteManager.Instance.SetSprite(ParentObject.pPhysics.Skeleton.NamedBones["HealthRight"].BoneObject, "BaseAtlas1,Blank");
				}
				ParentObject.pPhysics.Skeleton.NamedBones["HealthMid"].BoneObject.GetComponent<exSprite>().width = 41f * Percent;
				// Moves the shrunken fill left by half the lost width so its left edge stays put.
				// At 50% the width is 20.5 and the offset is -10.25.
				ParentObject.pPhysics.Skeleton.NamedBones["HealthMid"].Offset = new Vector3(-(41f - (41f * Percent)) / 2f, -16f + Height, -1f + Targeting);
				ParentObject.pPhysics.Skeleton.NamedBones["HealthMid"].BoneObject.GetComponent<exSprite>().Commit();

				ParentObject.pPhysics.Skeleton.NamedBones["HealthRight"].BoneObject.GetComponent<exSprite>().Commit();
			}
		}
		
		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "EndTurn");
			Object.RegisterPartEvent(this, "ObjectCreated");
		}
		
		public override bool FireEvent (ActorEvent E)
		{
			// Whatever health was set before this event becomes the maximum, and the first draw
			// happens here.
			if (E.ID == "ObjectCreated")
			{
				Created = true;
				_MaxHealth = _Health;
				
				UpdateHearts();
				return true;
			}
			
			return true;
		}
	}
}
