/*
 * Models one game object built from parts and effects. Parts are kept by name in PartsByName and
 * in Parts, and the ActorPhysics part supplies the skeleton that every visual member draws
 * through. Parts and effects subscribe to event IDs, and FireEvent runs effect listeners before
 * part listeners, stopping at the first that returns false. Each frame, Update counts down
 * DelayInput and AfterWait and then updates the parts. The turn checks read the After and
 * WaitUntil delegates and ActorPhysics.bActed. Parts, ActorPhysics above all, must be added before
 * InitSkeleton or any member that reads pPhysics. Destroy tears the actor down, and FireEvent,
 * After and Update then do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
namespace QualeVel
{
	public class Actor
	{
		/// <summary>
		/// Shared counter for iID: each constructor takes its current value and then increments it,
		/// so actors get 0, 1, 2, … in creation order.
		/// </summary>
		public static long NextiID;

        public UnityEngine.GameObject GO;

		public PieMenu Menu;

		public bool Dead;

		/// <summary>
		/// Holder object made on demand by GetShell; other actors attach it to their skeletons as a
		/// named bone.
		/// </summary>
		public UnityEngine.GameObject Shell;

		/// <summary>
		/// Backing field for CurrentCell. The setter detaches the actor from the old cell but does
		/// not add it to the new one.
		/// </summary>
		public Cell _CurrentCell;

		private QualeVel.Parts.ActorPhysics _pPhysics;

		public bool _bIdle;

		public string ID;

		public string Blueprint;

		public Dictionary<string, float> FloatState;

		public int FreezeAnimation;

		/// <summary>
		/// Seconds left before the player may act; Update lowers it by deltaTime each frame, and
		/// AllowedToAct blocks the player while it is above zero.
		/// </summary>
		public float DelayInput;

		/// <summary>
		/// Seconds left before AfterDelegate runs; Update counts it down and fires
		/// ExecuteAfterDelegate when it reaches zero or below.
		/// </summary>
		public float AfterWait;

		/// <summary>
		/// Pending action set by After. While it is non-null, IsWaiting, DoneWithTurn and
		/// AllowedToAct all treat the actor as busy.
		/// </summary>
		public Action AfterDelegate;

		/// <summary>
		/// Condition set by WaitUntil; it is polled by IsWaiting and DoneWithTurn and cleared the
		/// first time it returns true.
		/// </summary>
		public Func<bool> WaitUntilDelegate;

		private bool _Visible;

		/// <summary>
		/// Backing store for Property, created on first access; values are strings and the numeric
		/// accessors parse them.
		/// </summary>
		public Dictionary<string, string> _Property;

		public List<Effect> _Effects;

		/// <summary>
		/// Next HUD slot number for a player effect. It starts at 1 and only grows, so the
		/// "Effect"+n control and bone names never collide.
		/// </summary>
		public int EffectCount;

		public long iID;

		public string CustomName;

		/// <summary>
		/// Event ID to listening effects, filled by RegisterEffectEvent; FireEvent consults it
		/// before RegisteredPartEvents.
		/// </summary>
		public Dictionary<string, List<Effect>> RegisteredEffectEvents;

		public Dictionary<string, List<IPart>> RegisteredPartEvents;

		/// <summary>
		/// Parts keyed by IPart.Name; AddPart ignores a second part under the same name, so the
		/// first one stays.
		/// </summary>
		public Dictionary<string, IPart> PartsByName;

		public List<IPart> Parts;

		/// <summary>
		/// Set last in Destroy; FireEvent, After and Update then return early.
		/// </summary>
		public bool bDestroyed;

		/// <summary>
		/// Sets defaults only; parts, skeleton and GO come later through AddPart and InitSkeleton.
		/// </summary>
		public Actor()
		{
			this.iID = Actor.NextiID++;
			this.ID = "0";
			this.Blueprint = "Object";
			this.FloatState = new Dictionary<string, float>();
			this._Visible = true;
			this.EffectCount = 1;
		}

		/// <summary>
		/// A size of 2 or more counts as a boss, as does a blueprint name that contains either
		/// listed substring; the size test reads pPhysics, so ActorPhysics must exist.
		/// </summary>
		public bool IsBoss()
		{
			if (this.pPhysics.Size >= 2)
			{
				return true;
			}
			if (this.Blueprint.Contains("Boss_"))
			{
				return true;
			}
			if (this.Blueprint.Contains("Sapius"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The player is never hostile; any other actor is hostile unless its Property holds a
		/// "Friendly" key, whatever that key's value.
		/// </summary>
		public bool IsHostile()
		{
			return !this.IsPlayer() && !this.Property.ContainsKey("Friendly");
		}

		/// <summary>
		/// Does nothing when the state already matches, which also keeps Property.Add from throwing
		/// on a duplicate "Friendly" key. Turning friendly plays a status effect on the skeleton;
		/// turning hostile removes the bone named "Enthralled2".
		/// </summary>
		public void SetHostile(bool bHostile)
		{
			if (bHostile == this.IsHostile())
			{
				return;
			}
			if (bHostile)
			{
				this.Property.Remove("Friendly");
				this.pPhysics.Skeleton.DestroyNamedBone("Enthralled2");
				return;
			}
			this.Property.Add("Friendly", "Yes");
			this.pPhysics.Skeleton.PlayStatusEffect("spells/friends2", 0.75f);
		}

		/// <summary>
		/// Lazily creates a single holder GameObject whose ActorShell component points back to this
		/// actor; later calls return the same object.
		/// </summary>
		public UnityEngine.GameObject GetShell()
		{
			if (this.Shell == null)
			{
				this.Shell = new UnityEngine.GameObject("Shell");
				this.Shell.AddComponent<ActorShell>().A = this;
			}
			return this.Shell;
		}

		/// <summary>
		/// Removes the arrow bone added by AddYellowTutorialArrow, if present.
		/// </summary>
		public void DeleteYellowTutorialArrow()
		{
			if (this.pPhysics.Skeleton.HasNamedBone("YellowTutorialArrow"))
			{
				this.pPhysics.Skeleton.DestroyNamedBone("YellowTutorialArrow");
			}
		}

		/// <summary>
		/// Idempotent: if the arrow bone already exists, Offset is not updated. Otherwise a new
		/// DownTutorialArrow actor is made and its shell is attached as a named bone at Offset.
		/// </summary>
		public void AddYellowTutorialArrow(UnityEngine.Vector3 Offset)
		{
			if (this.pPhysics.Skeleton.HasNamedBone("YellowTutorialArrow"))
			{
				return;
			}
			UnityEngine.GameObject shell = ActorFactory.Factory.CreateObject("DownTutorialArrow").GetShell();
			this.pPhysics.Skeleton.AddNamedBone("YellowTutorialArrow", shell, true);
			this.pPhysics.Skeleton.NamedBones["YellowTutorialArrow"].Offset = Offset;
		}

		/// <summary>
		/// The text comes from a pool, is placed at Offset from the actor and fades to zero alpha
		/// over delay seconds.
		/// </summary>
		public void PlayOneoffOverlayText(string Text, float delay, UnityEngine.Vector3 offset)
		{
			UnityEngine.GameObject Label = TemporaryFontPool.GetSmallFont(delay);
			Label.transform.position = this.WorldPosition + offset;
			Label.GetComponent<exSpriteFont>().text = Text;
			Label.GetComponent<exSpriteFont>().Commit();
			Label.GetComponent<FontPoolTemporary>().A = this;
			Label.GetComponent<FontPoolTemporary>().Offset = offset;
			LeanTween.alpha(Label, 0f, delay);
		}

		/// <summary>
		/// Spawns a separate "Object" actor that carries an AnimationOneshot part and follows this
		/// actor at offset; this actor's own skeleton is not changed.
		/// </summary>
		public void PlayOneoffOverlayAnimation(string Animation, float delay, UnityEngine.Vector3 offset, Action AfterAnimation = null, bool bFlip = false, bool bHold = false)
		{
			Actor actor = ActorFactory.Factory.CreateObject("Object");
			actor.Visible = true;
			actor.AddPart(new QualeVel.Parts.AnimationOneshot(Animation, delay, AfterAnimation, bHold, bFlip));
			actor.Follow(this, offset);
		}

		/// <summary>
		/// ID of the animation on the first skeleton bone, or null when there are no bones or the
		/// first bone is not a SpriterAnimationBone.
		/// </summary>
		public string CurrentAnimation
		{
			get
			{
				if (this.pPhysics.Skeleton.Bones.Count < 1)
				{
					return null;
				}
				if (!(this.pPhysics.Skeleton.Bones[0] is SpriterAnimationBone))
				{
					return null;
				}
				return (this.pPhysics.Skeleton.Bones[0] as SpriterAnimationBone).Animation.ID;
			}
		}

		/// <summary>
		/// First field of the blueprint's "TownSize" tag: for "3,2" IsoX is 3 and IsoY below is 2.
		/// The tag must be present with two integer fields.
		/// </summary>
		public int IsoX
		{
			get
			{
				return Convert.ToInt32(this.GetBlueprint().GetTag("TownSize", string.Empty).Split(new char[]
				{
					','
				})[0]);
			}
		}

		public int IsoY
		{
			get
			{
				return Convert.ToInt32(this.GetBlueprint().GetTag("TownSize", string.Empty).Split(new char[]
				{
					','
				})[1]);
			}
		}

		/// <summary>
		/// Write-only: tints the first bone, which must carry an exSprite component.
		/// </summary>
		public UnityEngine.Color Color
		{
			set
			{
				this.pPhysics.Skeleton.Bones[0].BoneObject.GetComponent<exSprite>().color = value;
			}
		}

		/// <summary>
		/// Assigning detaches the actor from the previous cell only; the caller must still add it
		/// to the new cell.
		/// </summary>
		public Cell CurrentCell
		{
			get
			{
				return this._CurrentCell;
			}
			set
			{
				if (this._CurrentCell != null)
				{
					this.CurrentCell.RemoveActor(this);
				}
				this._CurrentCell = value;
			}
		}

		/// <summary>
		/// Reads the first bone's transform, so it needs at least one bone; writing moves the whole
		/// skeleton.
		/// </summary>
		public UnityEngine.Vector3 WorldPosition
		{
			get
			{
				return this.pPhysics.Skeleton.Bones[0].BoneObject.transform.position;
			}
			set
			{
				this.pPhysics.Skeleton.SetPosition(value);
			}
		}

		/// <summary>
		/// Same x and y as WorldPosition with z fixed at 5.
		/// </summary>
		public UnityEngine.Vector3 ParticlePosition
		{
			get
			{
				return new UnityEngine.Vector3(this.WorldPosition.x, this.WorldPosition.y, 5f);
			}
		}

		/// <summary>
		/// Cached on first read from PartsByName["ActorPhysics"]; until that part is added, the
		/// dictionary lookup throws, which makes this a precondition for most visual members.
		/// </summary>
		public QualeVel.Parts.ActorPhysics pPhysics
		{
			get
			{
				if (this._pPhysics == null)
				{
					this._pPhysics = (this.PartsByName["ActorPhysics"] as QualeVel.Parts.ActorPhysics);
				}
				return this._pPhysics;
			}
		}

		public bool bIdle
		{
			get
			{
				return this._bIdle;
			}
		}

		/// <summary>
		/// A per-actor "Image_Default" property overrides the blueprint tag of the same name;
		/// without either, the result is an empty string.
		/// </summary>
		public string DefaultImage
		{
			get
			{
				if (this.Property.ContainsKey("Image_Default"))
				{
					return this.Property["Image_Default"];
				}
				return this.GetBlueprint().GetTag("Image_Default", string.Empty);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException if Blueprint is not a key in the factory's blueprint table.
		/// </summary>
		public ActorBlueprint GetBlueprint()
		{
			return ActorFactory.Factory.Blueprints[this.Blueprint];
		}

		/// <summary>
		/// The tag must hold a number in invariant format such as "1.5"; a missing tag yields an
		/// empty string, which Convert.ToSingle cannot parse.
		/// </summary>
		public float GetFloatTag(string TagName)
		{
			return Convert.ToSingle(ActorFactory.Factory.Blueprints[this.Blueprint].GetTag(TagName, string.Empty), CultureInfo.InvariantCulture);
		}

		public void SetFloatState(string Name, float Value)
		{
			if (!this.FloatState.ContainsKey(Name))
			{
				this.FloatState.Add(Name, Value);
			}
			this.FloatState[Name] = Value;
		}

		/// <summary>
		/// Unset names read as 0.
		/// </summary>
		public float GetFloatState(string Name)
		{
			if (this.FloatState.ContainsKey(Name))
			{
				return this.FloatState[Name];
			}
			return 0f;
		}

		/// <summary>
		/// Does nothing once destroyed. A Time of zero or less runs Delegate at once and logs any
		/// exception. If an After is already pending, the old and new delegates are chained and the
		/// timer restarts at the new Time: with A pending and 0.3 s left, After(1, B) runs A then B
		/// after 1 s.
		/// </summary>
		public void After(float Time, Action Delegate)
		{
			if (this.bDestroyed)
			{
				return;
			}
			if (Time <= 0f)
			{
				try
				{
					Delegate();
				}
				catch (Exception ex)
				{
					Debug.LogError("Error executing After delegate: " + ex.ToString());
				}
				return;
			}
			if (this.AfterDelegate != null)
			{
				Debug.LogWarning("Tried to set After while current After in process: " + Environment.StackTrace);
				Action A = this.AfterDelegate;
				this.AfterWait = Time;
				this.AfterDelegate = delegate
				{
					A();
					Delegate();
				};
				return;
			}
			this.AfterWait = Time;
			this.AfterDelegate = Delegate;
		}

		/// <summary>
		/// The condition casts bone 0 each time it is polled, so the first bone must be a
		/// SpriterAnimationBone whenever IsWaiting or DoneWithTurn checks it.
		/// </summary>
		public void WaitForAnimationIdle()
		{
			this.WaitUntil(() => ((SpriterAnimationBone)this.pPhysics.Skeleton.Bones[0]).IsIdleAnimation());
		}

		/// <summary>
		/// Uses Time.fixedTime, so the wait follows fixed-step time rather than frame time.
		/// </summary>
		public void WaitFor(float Seconds)
		{
			float EndTime = UnityEngine.Time.fixedTime + Seconds;
			this.WaitUntil(() => UnityEngine.Time.fixedTime >= EndTime);
		}

		/// <summary>
		/// Replaces any earlier condition instead of combining with it.
		/// </summary>
		public void WaitUntil(Func<bool> Condition)
		{
			this.WaitUntilDelegate = Condition;
		}

		/// <summary>
		/// A pending WaitUntil condition decides alone: while false the actor waits; once true it
		/// is cleared and false is returned, even if an After is also pending. With no condition, a
		/// pending After means waiting.
		/// </summary>
		public bool IsWaiting()
		{
			if (this.WaitUntilDelegate != null)
			{
				if (!this.WaitUntilDelegate())
				{
					return true;
				}
				this.WaitUntilDelegate = null;
				return false;
			}
			else
			{
				if (this.AfterDelegate != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A dead actor is always done. Otherwise a pending condition must hold, and is then
		/// cleared; then no After may be pending and ActorPhysics must report that it has acted.
		/// </summary>
		public bool DoneWithTurn()
		{
			if (this.Dead)
			{
				return true;
			}
			if (this.WaitUntilDelegate != null)
			{
				if (!this.WaitUntilDelegate())
				{
					return false;
				}
				this.WaitUntilDelegate = null;
			}
			return this.AfterDelegate == null && this.pPhysics.bActed;
		}

		/// <summary>
		/// Only the player is held back by DelayInput; every actor must also have no pending
		/// WaitUntil or After and must not have acted yet.
		/// </summary>
		public bool AllowedToAct()
		{
			return (!this.IsPlayer() || this.DelayInput <= 0f) && this.WaitUntilDelegate == null && this.AfterDelegate == null && !this.pPhysics.bActed;
		}

		public bool Visible
		{
			get
			{
				return this._Visible;
			}
			set
			{
				// Once destroyed or dead, an actor cannot be shown again, though it can still be
				// hidden.
				if (value && (this.bDestroyed || this.Dead))
				{
					return;
				}
				if (this._Visible != value)
				{
					this._Visible = value;
					this.pPhysics.Skeleton.Visible = value;
					// Every effect overlay is shown or hidden with the actor, so overlays hidden in
					// ApplyEffect come back when the actor is shown.
					for (int i = 0; i < this.Effects.Count; i++)
					{
						Effect effect = this.Effects[i];
						if (effect.OverlayObject != null && effect.OverlayObject.renderer.enabled != value)
						{
							effect.OverlayObject.renderer.enabled = value;
						}
					}
					// An actor of size 2 spans its cell plus the north, east and north-east
					// neighbours, and those cells are set visible whichever way the actor changed.
					if (this.pPhysics != null && this.pPhysics.Size == 2 && this.CurrentCell != null)
					{
						Cell NorthCell = this.CurrentCell.GetCellFromDirection("N");
						Cell EastCell = this.CurrentCell.GetCellFromDirection("E");
						Cell NorthEastCell = null;
						if (NorthCell != null)
						{
							NorthEastCell = NorthCell.GetCellFromDirection("E");
						}
						if (NorthCell != null)
						{
							NorthCell.Visible = true;
						}
						if (EastCell != null)
						{
							EastCell.Visible = true;
						}
						if (NorthEastCell != null)
						{
							NorthEastCell.Visible = true;
						}
					}
				}
			}
		}

		public SpriterAnimationBone PlaySpriterTagAnimation(string Animation, Action OnComplete = null)
		{
			return this.pPhysics.Skeleton.PlaySpriterTagAnimation(Animation, OnComplete);
		}

		public SpriterAnimationBone PlaySpriterAnimation(string Animation, Action OnComplete)
		{
			return this.pPhysics.Skeleton.PlaySpriterAnimation(Animation, OnComplete);
		}

		public SpriterAnimationBone PlaySpriterAnimation(string Animation)
		{
			return this.pPhysics.Skeleton.PlaySpriterAnimation(Animation, null);
		}

		/// <summary>
		/// Rebuilds the "ExtraBone1" bone from blueprint tags, removing any old one first so
		/// repeated calls replace it. "shadowhalf" picks the forest shadow. "shadow" uses the
		/// ShadowImage tag when present, otherwise an image chosen by level and dungeon. Any other
		/// value is used as the image itself.
		/// </summary>
		public void UpdateShadow()
		{
			if (this.GetBlueprint().Tags.ContainsKey("ExtraBone1"))
			{
				string ShadowImage = string.Empty;
				if (this.GetBlueprint().Tags["ExtraBone1"] == "shadowhalf")
				{
					ShadowImage = "BaseAtlas1,player_shadow_forest";
				}
				else if (this.GetBlueprint().Tags["ExtraBone1"] == "shadow")
				{
					if (this.GetBlueprint().HasTag("ShadowImage"))
					{
						ShadowImage = this.GetBlueprint().Tags["ShadowImage"];
					}
					else if (AdventureController._CurrentLevel == 1)
					{
						ShadowImage = "BaseAtlas1,player_shadow_forest";
					}
					else if (AdventureController._CurrentDungeon.Contains("Ice"))
					{
						ShadowImage = "BaseAtlas1,player_shadow_ice_cave";
					}
					else
					{
						ShadowImage = "BaseAtlas1,player_shadow_cave";
					}
				}
				else
				{
					ShadowImage = this.GetBlueprint().Tags["ExtraBone1"];
				}
				if (this.GetBlueprint().Tags.ContainsKey("ExtraBone1"))
				{
					if (this.pPhysics.Skeleton.HasNamedBone("ExtraBone1"))
					{
						this.pPhysics.Skeleton.DestroyNamedBone("ExtraBone1");
					}
					// A leading '*' names a blueprint: "*Torch" creates a Torch actor and attaches
					// its shell. Any other value is an "atlas,sprite" image, centred and placed 8
					// up and 4 back.
					if (ShadowImage.Length > 0 && ShadowImage[0] == '*')
					{
						UnityEngine.GameObject shell = ActorFactory.Factory.CreateObject(ShadowImage.Substring(1, ShadowImage.Length - 1)).GetShell();
						this.pPhysics.Skeleton.AddNamedBone("ExtraBone1", shell, true);
					}
					else
					{
						UnityEngine.GameObject ShadowSprite = SpriteManager.Instance.CreateSprite(ShadowImage);
						this.pPhysics.Skeleton.AddNamedBone("ExtraBone1", ShadowSprite, true);
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].BoneObject.GetComponent<exSprite>().anchor = exPlane.Anchor.MidCenter;
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].Offset = new UnityEngine.Vector3(0f, 8f, 4f);
					}
					// Opacity sets only the alpha of a white tint, so the sprite's colours are
					// otherwise unchanged.
					if (this.GetBlueprint().Tags.ContainsKey("ExtraBone1Opacity"))
					{
						float a = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Opacity"], CultureInfo.InvariantCulture);
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].BoneObject.GetComponent<exSprite>().color = new UnityEngine.Color(1f, 1f, 1f, a);
					}
					// The bone-specific scale wins over the general SpriteScale tag; either scales
					// x and y equally.
					if (this.GetBlueprint().Tags.ContainsKey("ExtraBone1Scale"))
					{
						float Scale = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Scale"], CultureInfo.InvariantCulture);
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].BoneObject.GetComponent<exSprite>().ppfScale = new UnityEngine.Vector2(Scale, Scale);
					}
					else if (this.GetBlueprint().Tags.ContainsKey("SpriteScale"))
					{
						float Scale = Convert.ToSingle(this.GetBlueprint().Tags["SpriteScale"], CultureInfo.InvariantCulture);
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].BoneObject.GetComponent<exSprite>().ppfScale = new UnityEngine.Vector2(Scale, Scale);
					}
					// Expects "x,y,z" in invariant format, for example "0,12.5,4"; the rotation
					// tag below has the same shape and is read as Euler angles in degrees.
					if (this.GetBlueprint().Tags.ContainsKey("ExtraBone1Offset"))
					{
						float x = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Offset"].Split(new char[]
						{
							','
						})[0], CultureInfo.InvariantCulture);
						float y = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Offset"].Split(new char[]
						{
							','
						})[1], CultureInfo.InvariantCulture);
						float z = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Offset"].Split(new char[]
						{
							','
						})[2], CultureInfo.InvariantCulture);
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].Offset = new UnityEngine.Vector3(x, y, z);
					}
					if (this.GetBlueprint().Tags.ContainsKey("ExtraBone1Rotation"))
					{
						float x2 = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Rotation"].Split(new char[]
						{
							','
						})[0], CultureInfo.InvariantCulture);
						float y2 = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Rotation"].Split(new char[]
						{
							','
						})[1], CultureInfo.InvariantCulture);
						float z2 = Convert.ToSingle(this.GetBlueprint().Tags["ExtraBone1Rotation"].Split(new char[]
						{
							','
						})[2], CultureInfo.InvariantCulture);
						this.pPhysics.Skeleton.NamedBones["ExtraBone1"].BoneObject.transform.rotation = UnityEngine.Quaternion.Euler(x2, y2, z2);
					}
				}
			}
		}

		/// <summary>
		/// Builds the skeleton and GO for a fresh actor; ActorPhysics must already be added. Steps
		/// run in a fixed order: base bone, colour remap, GO and update hook, image remap, idle
		/// animation, an "InitSkeleton" event to every part, then the shadow, so parts can rely on
		/// the bones existing.
		/// </summary>
		public void InitSkeleton(string DefaultImage)
		{
			this.pPhysics.Skeleton.ParentActor = this;
			this.pPhysics.Skeleton.Bones = new List<Bone>();
			// Null, empty and "object" each yield a blank Bone. Only an "atlas,sprite" value
			// yields an image bone, and a value without a comma logs an error and falls back to a
			// blank bone.
			if (string.IsNullOrEmpty(DefaultImage))
			{
				this.pPhysics.Skeleton.AddBone(new Bone());
			}
			else if (DefaultImage != "object")
			{
				Bone bone;
				if (DefaultImage.Contains(","))
				{
					string[] ImageParts = DefaultImage.Split(new char[]
					{
						','
					});
					bool reusable = this.GetBlueprint().HasTag("ReusableImage");
					bone = new Bone(ImageParts[0], ImageParts[1], true, this, this.GetBlueprint().HasTag("Clickable"), reusable);
					// HasTag reads the blueprint, so a per-actor Property cannot switch this scale
					// on.
					if (this.HasTag("Image_Default_Scale"))
					{
						float Scale = Convert.ToSingle(this.GetBlueprint().GetTag("Image_Default_Scale", string.Empty), CultureInfo.InvariantCulture);
						bone.BoneObject.GetComponent<exSprite>().ppfScale = new UnityEngine.Vector2(Scale, Scale);
					}
				}
				else
				{
					bone = new Bone();
					Debug.LogError("Tried to use default image with an atlas: " + DefaultImage);
				}
				bone.BoneObject.name = DefaultImage;
				this.pPhysics.Skeleton.AddBone(bone);
			}
			else
			{
				this.pPhysics.Skeleton.AddBone(new Bone());
			}
			// The tag holds "r,g,b" in invariant format, for example "1,0.5,0.5"; any fourth field
			// is ignored.
			if (this.GetBlueprint().HasTag("ColorRemap"))
			{
				Debug.Log("Setting color remap to " + this.GetBlueprint().GetTag("ColorRemap", string.Empty));
				string[] ColorParts = this.GetBlueprint().GetTag("ColorRemap", string.Empty).Split(new char[]
				{
					','
				});
				this.pPhysics.Skeleton.ColorRemap = new UnityEngine.Color((float)System.Convert.ToDouble(ColorParts[0], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(ColorParts[1], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(ColorParts[2], CultureInfo.InvariantCulture));
			}
			this.GO = new UnityEngine.GameObject();
			this.GO.name = this.Blueprint;
			// Blueprints tagged NoUpdates get no ActorUpdateHook on their GO.
			if (!this.GetBlueprint().HasTag("NoUpdates"))
			{
				this.GO.AddComponent<ActorUpdateHook>().Parent = this;
			}
			// The Christmas remap, when it applies, takes precedence over the ordinary ImageRemap
			// tag; only one of them is set.
			if (Rules.IsMerryChristmas && this.GetBlueprint().HasTag("ChristmasImageRemap"))
			{
				this.pPhysics.Skeleton.ImageRemap = Actor.ParseImageRemap(this.GetBlueprint().GetTag("ChristmasImageRemap", string.Empty));
			}
			else if (this.GetBlueprint().HasTag("ImageRemap"))
			{
				this.pPhysics.Skeleton.ImageRemap = Actor.ParseImageRemap(this.GetBlueprint().GetTag("ImageRemap", string.Empty));
			}
			this.pPhysics.Skeleton.PlaySpriterTagAnimation("Animation_Idle", null);
			foreach (IPart current in this.PartsByName.Values)
			{
				current.FireEvent(new ActorEvent("InitSkeleton"));
			}
			this.UpdateShadow();
		}

		/// <summary>
		/// Parses "from=to" entries separated by ';'. A side without a comma gets
		/// "blockhead_animation," prepended, so "head=hat" maps "blockhead_animation,head" to an
		/// entry for "blockhead_animation,hat". Empty entries are skipped, and a later entry for
		/// the same key overwrites an earlier one. Null or empty input, or input with no non-empty
		/// entries, returns null. Each non-empty entry must contain '='.
		/// </summary>
		public static Dictionary<string, SpriterAnimationBone.ImageRemapEntry> ParseImageRemap(string Remap)
		{
			if (string.IsNullOrEmpty(Remap))
			{
				return null;
			}
			Dictionary<string, SpriterAnimationBone.ImageRemapEntry> Remaps = null;
			string[] Entries = Remap.Split(new char[]
			{
				';'
			});
			for (int i = 0; i < Entries.Length; i++)
			{
				string Entry = Entries[i];
				if (Entry != null && Entry != string.Empty)
				{
					if (Remaps == null)
					{
						Remaps = new Dictionary<string, SpriterAnimationBone.ImageRemapEntry>();
					}
					string[] FromTo = Entry.Split(new char[]
					{
						'='
					});
					string From;
					if (FromTo[0].Contains(","))
					{
						From = FromTo[0];
					}
					else
					{
						From = "blockhead_animation," + FromTo[0];
					}
					if (FromTo[1].Contains(","))
					{
						if (Remaps.ContainsKey(From))
						{
							Remaps[From] = new SpriterAnimationBone.ImageRemapEntry(FromTo[1]);
						}
						else
						{
							Remaps.Add(From, new SpriterAnimationBone.ImageRemapEntry(FromTo[1]));
						}
					}
					else if (Remaps.ContainsKey(From))
					{
						Remaps[From] = new SpriterAnimationBone.ImageRemapEntry("blockhead_animation," + FromTo[1]);
					}
					else
					{
						Remaps.Add(From, new SpriterAnimationBone.ImageRemapEntry("blockhead_animation," + FromTo[1]));
					}
				}
			}
			return Remaps;
		}

		/// <summary>
		/// Only stores the target; movement happens in ActorPhysics.
		/// </summary>
		public void WalkTo(UnityEngine.Vector3 Pos)
		{
			this.pPhysics.WalkTarget = Pos;
		}

		/// <summary>
		/// Sets the GO transform and the physics position together so the two agree.
		/// </summary>
		public void SetPosition(UnityEngine.Vector3 Pos)
		{
			this.GO.transform.position = Pos;
			this.pPhysics.Position = Pos;
		}

		public GameController CurrentController
		{
			get
			{
				return GameController.CurrentController;
			}
		}

		/// <summary>
		/// Centres the map camera half a unit past the actor's physics position on x and y, keeping
		/// the camera's own z.
		/// </summary>
		public void CenterCamera()
		{
			this.CurrentController.MapCamera.transform.position = new UnityEngine.Vector3(this.pPhysics.Position.x + 0.5f, this.pPhysics.Position.y + 0.5f, this.CurrentController.MapCamera.transform.position.z);
		}

		/// <summary>
		/// Reference comparison with the current controller's Player.
		/// </summary>
		public bool IsPlayer()
		{
			return this == this.CurrentController.Player;
		}

		/// <summary>
		/// The delegate is cleared before it runs, so if it calls After itself, the new action is
		/// scheduled fresh instead of being chained onto the one now running. An exception is
		/// logged and the pending delegate is cleared.
		/// </summary>
		public void ExecuteAfterDelegate()
		{
			this.AfterWait = 0f;
			try
			{
				Action afterDelegate = this.AfterDelegate;
				this.AfterDelegate = null;
				if (afterDelegate != null)
				{
					afterDelegate();
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Error executing After delegate: " + ex.ToString());
				this.AfterDelegate = null;
			}
		}

		/// <summary>
		/// Adds a Follow part only the first time; on later calls the existing part keeps its
		/// original target and offset, and only its Update is called.
		/// </summary>
		public void Follow(Actor A, UnityEngine.Vector3 O)
		{
			if (!this.HasPart("Follow"))
			{
				this.AddPart(new QualeVel.Parts.Follow(A, O));
			}
			this.GetPart<QualeVel.Parts.Follow>().Update();
		}

		/// <summary>
		/// Per-frame step: counters first, so an After that expires this frame runs before the
		/// parts update; parts then update in the order they were added.
		/// </summary>
		public void Update()
		{
			if (this.bDestroyed)
			{
				return;
			}
			if (this.DelayInput > 0f)
			{
				this.DelayInput -= UnityEngine.Time.deltaTime;
			}
			if (this.AfterWait > 0f)
			{
				this.AfterWait -= UnityEngine.Time.deltaTime;
				if (this.AfterWait <= 0f)
				{
					this.ExecuteAfterDelegate();
				}
			}
			for (int i = 0; i < this.Parts.Count; i++)
			{
				IPart part = this.Parts[i];
				part.Update();
			}
		}

		/// <summary>
		/// Acts on the actor's single AudioSource, if there is one.
		/// </summary>
		public void StopSound(string Name)
		{
			UnityEngine.AudioSource audioSource = this.GO.GetComponent<UnityEngine.AudioSource>();
			if (audioSource != null)
			{
				audioSource.Stop();
			}
		}

		public void SetVolume(string Name, float Volume)
		{
			UnityEngine.AudioSource audioSource = this.GO.GetComponent<UnityEngine.AudioSource>();
			if (audioSource != null)
			{
				audioSource.volume = Volume;
			}
		}

		/// <summary>
		/// Plays the clip through Unity's one-shot helper at a fixed point, independent of this
		/// actor's AudioSource.
		/// </summary>
		public void PlayOneoffSound(string Name)
		{
			try
			{
				UnityEngine.AudioSource.PlayClipAtPoint(SoundManager.GetClip(Name), new UnityEngine.Vector3(0f, 0f, 1f));
			}
			catch (Exception ex)
			{
				Debug.LogError("PlaySound exception: " + ex.ToString());
			}
		}

		public void PlaySound(string Name)
		{
			try
			{
				SoundManager.PlaySound(Name);
			}
			catch (Exception ex)
			{
				Debug.LogError("PlaySound exception: " + ex.ToString());
			}
		}

		/// <summary>
		/// Plays only when nothing is playing on the AudioSource, which must already exist on GO.
		/// </summary>
		public void PlaySoundOnly(string Name, float PitchRandomNess, float VolumeRandomness)
		{
			UnityEngine.AudioSource audioSource = this.GO.GetComponent<UnityEngine.AudioSource>();
			if (!audioSource.isPlaying)
			{
				this.PlaySound(Name, false, PitchRandomNess, VolumeRandomness, 0f, 0f);
			}
		}

		public void PlaySound(string Name, float PitchRandomNess, float VolumeRandomness)
		{
			this.PlaySound(Name, false, PitchRandomNess, VolumeRandomness, 0f, 0f);
		}

		/// <summary>
		/// Reuses, or creates once, a single AudioSource on GO, so a new call replaces whatever
		/// clip was playing. With zero randomness, pitch is 1+PitchMod; otherwise it is uniform in
		/// [1-r, 1+r] and PitchMod is ignored, so r = 0.1 gives 0.9 to 1.1. Volume follows the same
		/// rule.
		/// </summary>
		public void PlaySound(string Name, bool bLoop, float PitchRandomness, float VolumeRandomness, float PitchMod, float VolumeMod)
		{
			if (this.GO != null)
			{
				UnityEngine.AudioSource audioSource = this.GO.GetComponent<UnityEngine.AudioSource>();
				if (audioSource == null)
				{
					audioSource = this.GO.AddComponent<UnityEngine.AudioSource>();
				}
				if (PitchRandomness == 0f)
				{
					audioSource.pitch = 1f + PitchMod;
				}
				else
				{
					audioSource.pitch = UnityEngine.Random.Range(1f - PitchRandomness, 1f + PitchRandomness);
				}
				if (VolumeRandomness == 0f)
				{
					audioSource.volume = 1f + VolumeMod;
				}
				else
				{
					audioSource.volume = UnityEngine.Random.Range(1f - VolumeRandomness, 1f + VolumeRandomness);
				}
				audioSource.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
				audioSource.dopplerLevel = 0f;
				audioSource.loop = bLoop;
				audioSource.maxDistance = 100000f;
				audioSource.clip = SoundManager.GetClip(Name);
				audioSource.Play();
			}
		}

		public string GetProperty(string PropertyName, string Default = "")
		{
			if (!this.Property.ContainsKey(PropertyName))
			{
				return Default;
			}
			return this.Property[PropertyName];
		}

		public Dictionary<string, string> Property
		{
			get
			{
				if (this._Property == null)
				{
					this._Property = new Dictionary<string, string>();
				}
				return this._Property;
			}
			set
			{
				this._Property = value;
			}
		}

		/// <summary>
		/// Values are stored as strings; a non-numeric value makes Convert throw FormatException.
		/// </summary>
		public long GetLongProperty(string sProperty, long Default = 0L)
		{
			if (!this.Property.ContainsKey(sProperty))
			{
				return Default;
			}
			return Convert.ToInt64(this.Property[sProperty]);
		}

		public int GetIntProperty(string sProperty)
		{
			if (!this.Property.ContainsKey(sProperty))
			{
				return 0;
			}
			return Convert.ToInt32(this.Property[sProperty]);
		}

		public void SetLongProperty(string sProperty, long Value)
		{
			if (!this.Property.ContainsKey(sProperty))
			{
				this.Property.Add(sProperty, Value.ToString());
				return;
			}
			this.Property[sProperty] = Value.ToString();
		}

		/// <summary>
		/// Adds Value to the stored integer, or stores Value when the key is missing: "5" modified
		/// by 3 becomes "8".
		/// </summary>
		public void ModIntProperty(string sProperty, int Value)
		{
			if (!this.Property.ContainsKey(sProperty))
			{
				this.Property.Add(sProperty, Value.ToString());
				return;
			}
			int OldValue = Convert.ToInt32(this.Property[sProperty]);
			this.Property[sProperty] = (OldValue + Value).ToString();
		}

		public List<Effect> Effects
		{
			get
			{
				if (this._Effects == null)
				{
					this._Effects = new List<Effect>();
				}
				return this._Effects;
			}
		}

		public List<Actor> GetWholeInventory()
		{
			return new List<Actor>();
		}

		public void TakeObject(List<Actor> Items)
		{
			foreach (Actor current in Items)
			{
				this.TakeObject(current);
			}
		}

		public void TakeObject(string Blueprint, int n)
		{
			for (int i = 0; i < n; i++)
			{
				this.TakeObject(ActorFactory.Factory.CreateObject(Blueprint));
			}
		}

		public void TakeObject(string Blueprint)
		{
			this.TakeObject(ActorFactory.Factory.CreateObject(Blueprint));
		}

		/// <summary>
		/// Fires "CommandTakeObject" with the item and returns the item whether or not any listener
		/// handled it.
		/// </summary>
		public Actor TakeObject(Actor Item)
		{
			this.FireEvent(new ActorEvent("CommandTakeObject", "Object", Item), false);
			return Item;
		}

		/// <summary>
		/// Unlike ApplyEffect, the result of the "ApplyEffect" event is not checked, and here it
		/// carries an "Owner" parameter. Only a "ForceApplyEffect" listener returning false stops
		/// it. No HUD icon or overlay is created.
		/// </summary>
		public void ForceApplyEffect(Effect E)
		{
			this.FireEvent(new ActorEvent("ApplyEffect", "Effect", E, "Owner", null), false);
			E.Object = this;
			if (!this.FireEvent("ForceApplyEffect"))
			{
				return;
			}
			if (E.Apply(this))
			{
				E.Register(this);
				this.Effects.Add(E);
			}
		}

		/// <summary>
		/// Spreads icon bones 40 units apart, centred on x = 0. The first pass counts them: with 3
		/// icons FirstX is -40, so slots sit at -40, 0 and 40, and each text label sits 12 units
		/// further right. A Shielded effect moves its "ShieldWall" bone to the current slot
		/// position, 15 units higher.
		/// </summary>
		public void RepositionEffects()
		{
			int IconCount = 0;
			for (int i = 0; i < this.Effects.Count; i++)
			{
				if (this.Effects[i].Duration > 0)
				{
					if (this.Effects[i].Object.pPhysics.Skeleton.HasNamedBone("Effect" + this.Effects[i].nEffect))
					{
						IconCount++;
					}
				}
			}
			int FirstX = -20 * (IconCount - 1);
			int Slot = 0;
			for (int j = 0; j < this.Effects.Count; j++)
			{
				if (this.Effects[j].DisplayName == "Shielded")
				{
					this.Effects[j].Object.pPhysics.Skeleton.NamedBones["ShieldWall"].Offset = new UnityEngine.Vector3(FirstX + 40 * Slot, 78f, -100f);
				}
				if (this.Effects[j].Object.pPhysics.Skeleton.HasNamedBone("Effect" + this.Effects[j].nEffect))
				{
					this.Effects[j].Object.pPhysics.Skeleton.NamedBones["Effect" + this.Effects[j].nEffect].Offset = new UnityEngine.Vector3(FirstX + 40 * Slot, 63f, -100f);
					this.Effects[j].Object.pPhysics.Skeleton.NamedBones["EffectText" + this.Effects[j].nEffect].Offset = new UnityEngine.Vector3(FirstX + 12 + 40 * Slot, 62f, -102f);
					Slot++;
				}
			}
		}

		/// <summary>
		/// Listeners on "ApplyEffect" can veto the effect; E.Apply can refuse it too, and the
		/// result is then false. Accepted effects are registered and listed; for the player they
		/// also get a HUD slot number from EffectCount.
		/// </summary>
		public bool ApplyEffect(Effect E)
		{
			if (!this.FireEvent(new ActorEvent("ApplyEffect", "Effect", E), false))
			{
				return false;
			}
			E.Object = this;
			if (E.Apply(this))
			{
				E.Register(this);
				this.Effects.Add(E);
				if (this.IsPlayer())
				{
					int Number = this.EffectCount;
					E.nEffect = this.EffectCount;
					this.EffectCount++;
					// Effects with no icon and no bForceDuration appear as a control in the
					// Dungeon view, placed 64 units apart starting at x 530 (slot 1 at 530, slot 2
					// at 594). The others appear as icon and text bones on the skeleton, which
					// RepositionEffects then lays out.
					if (string.IsNullOrEmpty(E.Icon) && !E.bForceDuration)
					{
						AdventureController.Controller.Views["Dungeon"].AddControl("Effect" + Number, new ViewImage(E.Image, exPlane.Anchor.TopRight, ViewControlAnchor.TopLeft, new UnityEngine.Vector3(450 + 64 * (Number - 1) + 80, -40f, -100f), false, 1f, null, false));
						AdventureController.Controller.Views["Dungeon"]["Effect" + Number].AddElement("Text", AssetManager.SmallFontInstance, true);
						AdventureController.Controller.Views["Dungeon"]["Effect" + Number].Elements["Text"].transform.parent = AdventureController.Controller.Views["Dungeon"]["Effect" + Number].Elements["ButtonFace"].transform;
						AdventureController.Controller.Views["Dungeon"]["Effect" + Number].Elements["Text"].transform.localPosition = new UnityEngine.Vector3(-45f, -45f, -101f);
						AdventureController.Controller.Views["Dungeon"]["Effect" + Number].Elements["Text"].GetComponent<exSpriteFont>().text = E.Duration.ToString();
						if (AdventureController.Controller.Views.CurrentView.ViewID == "Dungeon")
						{
							AdventureController.Controller.Views["Dungeon"]["Effect" + Number].Enable();
						}
						AdventureController.Controller.Views["Dungeon"].InternalLayout(false);
					}
					else
					{
						if (E.Icon == null)
						{
							E.Icon = "BaseAtlas1,Blank";
						}
						UnityEngine.GameObject IconSprite = SpriteManager.Instance.CreateSprite(E.Icon);
						E.Object.pPhysics.Skeleton.AddNamedBone("Effect" + Number, IconSprite, true).Offset = new UnityEngine.Vector3(16 * Number - 1, 63f, -100f);
						E.Object.pPhysics.Skeleton.AddNamedBone("EffectText" + Number, AssetManager.TinyFontInstance, true).Offset = new UnityEngine.Vector3(12 + (16 * Number - 1), 62f, -102f);
						E.Object.pPhysics.Skeleton.NamedBones["EffectText" + Number].BoneObject.GetComponent<exSpriteFont>().text = E.Duration.ToString();
						E.Object.pPhysics.Skeleton.NamedBones["EffectText" + Number].BoneObject.GetComponent<exSpriteFont>().ppfScale = new UnityEngine.Vector2(0.9f, 0.9f);
						this.RepositionEffects();
					}
				}
				// The overlay is parented to GO and starts hidden when the actor is hidden; the
				// Visible setter shows or hides it with the actor later.
				if (E.Overlay != null && E.Overlay != string.Empty)
				{
					UnityEngine.GameObject OverlaySprite = SpriteManager.Instance.CreateSprite(E.Overlay);
					OverlaySprite.transform.parent = this.GO.transform;
					OverlaySprite.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -107f) + E.OverlayOffset;
					if (E.bUseScale && E.Object.HasTag("OverlayScale"))
					{
						float Scale = Convert.ToSingle(E.Object.GetBlueprint().GetTag("OverlayScale", string.Empty), CultureInfo.InvariantCulture);
						OverlaySprite.GetComponent<exSprite>().ppfScale = new UnityEngine.Vector2(Scale, Scale);
					}
					E.OverlayObject = OverlaySprite;
					if (!this.Visible)
					{
						OverlaySprite.renderer.enabled = false;
					}
				}
				// Fires "SplitStack" with Number 1 and a NoRemove flag after every effect that is
				// applied.
				ActorEvent SplitStack = new ActorEvent("SplitStack", "Number", 1);
				SplitStack.AddParameter("NoRemove", true);
				this.FireEvent(SplitStack, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A listener can cancel removal by setting bCancelled. Otherwise the owner is captured
		/// before E.Object is cleared, because the HUD bones live on the owner's skeleton. An
		/// nEffect of -1 skips HUD cleanup.
		/// </summary>
		public void RemoveEffect(Effect E)
		{
			ActorEvent actorEvent = new ActorEvent("RemoveEffect", "Effect", E);
			this.FireEvent(actorEvent, false);
			if (!actorEvent.bCancelled)
			{
				Actor Owner = E.Object;
				E.Remove(this);
				E.Unregister(this);
				this.Effects.Remove(E);
				E.Object = null;
				if (E.OverlayObject != null)
				{
					UnityEngine.Object.Destroy(E.OverlayObject);
					E.OverlayObject = null;
				}
				if (E.nEffect != -1)
				{
					if (string.IsNullOrEmpty(E.Icon) && !E.bForceDuration)
					{
						AdventureController.Controller.Views["Dungeon"].DestroyControl("Effect" + E.nEffect);
					}
					else
					{
						Owner.pPhysics.Skeleton.DestroyNamedBone("Effect" + E.nEffect);
						Owner.pPhysics.Skeleton.DestroyNamedBone("EffectText" + E.nEffect);
					}
				}
			}
		}

		/// <summary>
		/// Case-insensitive substring match on DisplayName, first hit only: "poison" removes an
		/// effect named "Poisoned". Formatting codes are not stripped here, unlike in HasEffect.
		/// </summary>
		public void RemoveEffect(string Ef)
		{
			Effect effect = null;
			string UpperName = Ef.ToUpper();
			foreach (Effect current in this.Effects)
			{
				if (current.DisplayName.ToUpper().Contains(UpperName))
				{
					effect = current;
					break;
				}
			}
			if (effect == null)
			{
				return;
			}
			this.RemoveEffect(effect);
		}

		/// <summary>
		/// Euclidean distance between cell coordinates, unrounded.
		/// </summary>
		public float CellDistanceTo(int x, int y)
		{
			return UnityEngine.Vector2.Distance(new UnityEngine.Vector2(x, y), new UnityEngine.Vector2(this.CurrentCell.x, this.CurrentCell.y));
		}

		/// <summary>
		/// Same distance truncated to int: cells (0,0) and (1,1) are 1.414 apart, which gives 1.
		/// </summary>
		public int CellDistanceTo(Actor A)
		{
			return (int)UnityEngine.Vector2.Distance(new UnityEngine.Vector2(A.CurrentCell.x, A.CurrentCell.y), new UnityEngine.Vector2(this.CurrentCell.x, this.CurrentCell.y));
		}

		public float DistanceTo(Actor A)
		{
			return UnityEngine.Vector2.Distance(A.pPhysics.Position, this.pPhysics.Position);
		}

		public string DisplayNameOnlyDirect
		{
			get
			{
				return this.Blueprint;
			}
		}

		public string DisplayNameOnly
		{
			get
			{
				return this.Blueprint;
			}
		}

		public string ShortDisplayName
		{
			get
			{
				return this.Blueprint;
			}
		}

		/// <summary>
		/// Returns "its" only when the stripped name is empty, and "his" otherwise.
		/// </summary>
		public string its
		{
			get
			{
				if (this.DisplayNameOnlyStripped.Length == 0)
				{
					return "its";
				}
				if (char.IsUpper(this.DisplayNameOnlyStripped[0]))
				{
					return "his";
				}
				return "his";
			}
		}

		/// <summary>
		/// Returns "it" only when the stripped name is empty, and "he" otherwise.
		/// </summary>
		public string it
		{
			get
			{
				if (this.DisplayNameOnlyStripped.Length == 0)
				{
					return "it";
				}
				if (char.IsUpper(this.DisplayNameOnlyStripped[0]))
				{
					return "he";
				}
				return "he";
			}
		}

		/// <summary>
		/// A name starting with a capital letter gets no article; an empty name or one starting in
		/// lowercase gets "The ". The lowercase variant below follows the same rule.
		/// </summary>
		public string The
		{
			get
			{
				if (this.DisplayNameOnlyStripped.Length == 0)
				{
					return "The ";
				}
				if (char.IsUpper(this.DisplayNameOnlyStripped[0]))
				{
					return string.Empty;
				}
				return "The ";
			}
		}

		public string the
		{
			get
			{
				if (this.DisplayNameOnlyStripped.Length == 0)
				{
					return "the ";
				}
				if (char.IsUpper(this.DisplayNameOnlyStripped[0]))
				{
					return string.Empty;
				}
				return "the ";
			}
		}

		/// <summary>
		/// A blueprint "DisplayName" tag wins over CustomName, which wins over the blueprint name.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (this.HasTag("DisplayName"))
				{
					return this.GetBlueprint().GetTag("DisplayName", string.Empty);
				}
				if (this.CustomName != null)
				{
					return this.CustomName;
				}
				return this.DisplayNameOnly;
			}
			set
			{
			}
		}

		public string DisplayNameOnlyStripped
		{
			get
			{
				return Actor.StripFormatting(this.DisplayNameOnly);
			}
		}

		public string DisplayNameStripped
		{
			get
			{
				return Actor.StripFormatting(this.DisplayName);
			}
		}

		/// <summary>
		/// Removes '^' codes only: "^x" drops both characters, and "^^" yields a literal '^'.
		/// '&amp;' codes are kept.
		/// </summary>
		public static string StripBackgroundFormatting(string s)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '^')
				{
					stringBuilder.Append(s[i]);
				}
				else if (s[i] == '^')
				{
					i++;
					if (s[i] == '^')
					{
						stringBuilder.Append("^");
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Uppercases plain text while copying "^x" and "&amp;x" codes unchanged: "&amp;rfoo"
		/// becomes "&amp;rFOO". A doubled "^^" or "&amp;&amp;" collapses to one character.
		/// </summary>
		public static string ToUpperExceptFormatting(string s)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '^' && s[i] != '&')
				{
					stringBuilder.Append(s[i].ToString().ToUpper());
				}
				else if (s[i] == '^')
				{
					i++;
					if (s[i] == '^')
					{
						stringBuilder.Append("^");
					}
					else
					{
						stringBuilder.Append("^" + s[i]);
					}
				}
				else if (s[i] == '&')
				{
					i++;
					if (s[i] == '&')
					{
						stringBuilder.Append("&");
					}
					else
					{
						stringBuilder.Append("&" + s[i]);
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Drops two-character "^x" and "&amp;x" codes and turns "^^" or "&amp;&amp;" into a
		/// literal character: "&amp;Rred^^" becomes "red^".
		/// </summary>
		public static string StripFormatting(string s)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '^' && s[i] != '&')
				{
					stringBuilder.Append(s[i]);
				}
				else if (s[i] == '^')
				{
					i++;
					if (s[i] == '^')
					{
						stringBuilder.Append("^");
					}
				}
				else if (s[i] == '&')
				{
					i++;
					if (s[i] == '&')
					{
						stringBuilder.Append("&");
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Checks only part listeners, not effect listeners.
		/// </summary>
		public bool HasRegisteredEvent(string Event)
		{
			return this.RegisteredPartEvents != null && this.RegisteredPartEvents.ContainsKey(Event);
		}

		/// <summary>
		/// Duplicates are allowed, so the same effect registered twice is called twice per event;
		/// UnregisterEffectEvent removes every copy.
		/// </summary>
		public void RegisterEffectEvent(Effect Ef, string Event)
		{
			if (this.RegisteredEffectEvents == null)
			{
				this.RegisteredEffectEvents = new Dictionary<string, List<Effect>>();
			}
			if (!this.RegisteredEffectEvents.ContainsKey(Event))
			{
				this.RegisteredEffectEvents.Add(Event, new List<Effect>());
			}
			this.RegisteredEffectEvents[Event].Add(Ef);
		}

		public void UnregisterEffectEvent(Effect Ef, string Event)
		{
			if (this.RegisteredEffectEvents != null)
			{
				if (this.RegisteredEffectEvents.ContainsKey(Event))
				{
					while (this.RegisteredEffectEvents[Event].Contains(Ef))
					{
						this.RegisteredEffectEvents[Event].Remove(Ef);
					}
				}
			}
		}

		/// <summary>
		/// Same rules as RegisterEffectEvent: duplicates are allowed and unregistering removes all
		/// copies.
		/// </summary>
		public void RegisterPartEvent(IPart Ef, string Event)
		{
			if (this.RegisteredPartEvents == null)
			{
				this.RegisteredPartEvents = new Dictionary<string, List<IPart>>();
			}
			if (!this.RegisteredPartEvents.ContainsKey(Event))
			{
				this.RegisteredPartEvents.Add(Event, new List<IPart>());
			}
			this.RegisteredPartEvents[Event].Add(Ef);
		}

		public void UnregisterPartEvent(IPart Ef, string Event)
		{
			if (this.RegisteredPartEvents != null)
			{
				if (this.RegisteredPartEvents.ContainsKey(Event))
				{
					while (this.RegisteredPartEvents[Event].Contains(Ef))
					{
						this.RegisteredPartEvents[Event].Remove(Ef);
					}
				}
			}
		}

		public bool FireEvent(string ID)
		{
			return this.FireEvent(new ActorEvent(ID), false);
		}

		/// <summary>
		/// Refreshes the player's duration labels without changing durations; it uses the same two
		/// display paths as ApplyEffect.
		/// </summary>
		public void UpdateEffectImages()
		{
			if (this.Effects != null)
			{
				foreach (Effect current in this.Effects)
				{
					if (current.Duration > 0 && this.IsPlayer() && current.nEffect > 0)
					{
						if (string.IsNullOrEmpty(current.Icon) && !current.bForceDuration)
						{
							AdventureController.Controller.Views["Dungeon"]["Effect" + current.nEffect].Elements["Text"].GetComponent<exSpriteFont>().text = current.Duration.ToString();
						}
						else
						{
							AdventureController.Controller.Player.pPhysics.Skeleton.NamedBones["EffectText" + current.nEffect].BoneObject.GetComponent<exSpriteFont>().text = current.Duration.ToString();
						}
					}
				}
			}
		}

		/// <summary>
		/// Each effect ticks, then loses one turn of Duration if positive, and labels are updated
		/// while time remains. Expired effects are removed afterwards in CleanEffects, because
		/// removing them inside this foreach would change the list being enumerated.
		/// </summary>
		public void TickEffects()
		{
			if (this.Effects != null)
			{
				foreach (Effect current in this.Effects)
				{
					current.Tick();
					if (current.Duration > 0)
					{
						current.Duration--;
					}
					if (current.Duration > 0 && this.IsPlayer() && current.nEffect > 0)
					{
						if (string.IsNullOrEmpty(current.Icon) && !current.bForceDuration)
						{
							AdventureController.Controller.Views["Dungeon"]["Effect" + current.nEffect].Elements["Text"].GetComponent<exSpriteFont>().text = current.Duration.ToString();
						}
						else
						{
							AdventureController.Controller.Player.pPhysics.Skeleton.NamedBones["EffectText" + current.nEffect].BoneObject.GetComponent<exSpriteFont>().text = current.Duration.ToString();
						}
					}
				}
				this.CleanEffects();
			}
		}

		/// <summary>
		/// Moves the actor to the neighbouring cell in Direction ("N", "E" and so on) only when
		/// that cell exists and is empty; otherwise it returns false and nothing changes.
		/// </summary>
		public bool Push(string Direction)
		{
			if (this.CurrentCell == null)
			{
				return false;
			}
			Cell Destination = this.CurrentCell.GetCellFromDirection(Direction);
			if (Destination == null)
			{
				return false;
			}
			if (!Destination.IsEmpty())
			{
				return false;
			}
			this.CurrentCell.RemoveActor(this);
			Destination.AddActor(this);
			return true;
		}

		/// <summary>
		/// A destroyed actor accepts every event. "BeforeBeginTurn" ticks effects before listeners
		/// run. "DestroyObject" with "Obliterate" fires "OnDestroyObject" and returns true without
		/// calling listeners; for a non-player, if both the Before and On destroy events succeed,
		/// it also returns true early. Otherwise effect listeners run, then part listeners, and the
		/// first false result stops dispatch and is returned.
		/// </summary>
		public virtual bool FireEvent(ActorEvent E, bool bCloneTargets = false)
		{
			if (this.bDestroyed)
			{
				return true;
			}
			if (E.ID == "BeforeBeginTurn")
			{
				this.TickEffects();
			}
			if (E.ID == "DestroyObject")
			{
				if (E.HasParameter("Obliterate"))
				{
					this.FireEvent(new ActorEvent("OnDestroyObject", "Obliterate", true), false);
					return true;
				}
				else if (!this.IsPlayer() && this.FireEvent(new ActorEvent("BeforeDestroyObject"), false) && this.FireEvent(new ActorEvent("OnDestroyObject"), false))
				{
					return true;
				}
			}
			List<Effect> EffectListeners;
			if (this.RegisteredEffectEvents != null && this.RegisteredEffectEvents.TryGetValue(E.ID, out EffectListeners))
			{
				for (int i = 0; i < EffectListeners.Count; i++)
				{
					if (!EffectListeners[i].FireEvent(E))
					{
						return false;
					}
				}
			}
			List<IPart> PartListeners;
			if (this.RegisteredPartEvents != null && this.RegisteredPartEvents.TryGetValue(E.ID, out PartListeners))
			{
				for (int j = 0; j < PartListeners.Count; j++)
				{
					if (!PartListeners[j].FireEvent(E))
					{
						return false;
					}
				}
			}
			return true;
		}

		public void CleanEffects()
		{
			bool bRemoved;
			// RemoveEffect changes the Effects list, which would invalidate the foreach
			// enumerator. Each pass therefore removes at most one expired effect and restarts,
			// until a full pass removes none. An effect whose removal a listener cancels stays
			// and is passed over.
			do
			{
				bRemoved = false;
				foreach (Effect current in this.Effects)
				{
					if (current.Duration <= 0)
					{
						this.RemoveEffect(current);
						if (!this.Effects.Contains(current))
						{
							bRemoved = true;
							break;
						}
					}
				}
			}
			while (bRemoved);
			this.RepositionEffects();
		}

		/// <summary>
		/// Removes only the first effect of exactly that type; it returns true even if a listener
		/// cancelled the removal, and returning at once avoids continuing a foreach over a changed
		/// list.
		/// </summary>
		public bool RemoveEffect(Type EffectType)
		{
			foreach (Effect current in this.Effects)
			{
				if (current.GetType() == EffectType)
				{
					this.RemoveEffect(current);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares only whether each actor has an active effect of the type looked up by that
		/// name.
		/// </summary>
		public bool PhasedMatches(Actor Other)
		{
			return Other.HasEffect(Type.GetType("XRL.World.Parts.Effects.Phased")) == this.HasEffect(Type.GetType("XRL.World.Parts.Effects.Phased"));
		}

		public bool SamePhaseAs(Actor Other)
		{
			return Other.HasEffect(Type.GetType("XRL.World.Parts.Effects.Phased")) == this.HasEffect(Type.GetType("XRL.World.Parts.Effects.Phased")) && Other.HasEffect(Type.GetType("XRL.World.Parts.Effects.Flying")) == this.HasEffect(Type.GetType("XRL.World.Parts.Effects.Flying"));
		}

		/// <summary>
		/// Reads the blueprint only; per-actor Property values do not count as tags.
		/// </summary>
		public bool HasTag(string TagName)
		{
			return this.GetBlueprint().HasTag(TagName);
		}

		/// <summary>
		/// Exact match on the formatting-stripped, uppercased DisplayName; only effects with
		/// positive Duration count.
		/// </summary>
		public bool HasEffect(string EffectType)
		{
			string UpperName = EffectType.ToUpper();
			foreach (Effect current in this.Effects)
			{
				if (Actor.StripFormatting(current.DisplayName).ToUpper() == UpperName && current.Duration > 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasEffect(Type EffectType)
		{
			foreach (Effect current in this.Effects)
			{
				if (current.GetType() == EffectType && current.Duration > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same exact matching as HasEffect(string), but Duration is not checked.
		/// </summary>
		public List<Effect> GetEffects(string EffectType)
		{
			List<Effect> Found = new List<Effect>();
			string UpperName = EffectType.ToUpper();
			foreach (Effect current in this.Effects)
			{
				if (Actor.StripFormatting(current.DisplayName).ToUpper() == UpperName)
				{
					Found.Add(current);
				}
			}
			return Found;
		}

		public Effect GetEffect(string EffectType)
		{
			string UpperName = EffectType.ToUpper();
			foreach (Effect current in this.Effects)
			{
				if (Actor.StripFormatting(current.DisplayName).ToUpper() == UpperName)
				{
					return current;
				}
			}
			return null;
		}

		public Effect GetEffect(Type EffectType)
		{
			foreach (Effect current in this.Effects)
			{
				if (current.GetType() == EffectType)
				{
					return current;
				}
			}
			return null;
		}

		public bool HasProperty(string Name)
		{
			return this.Property != null && this.Property.ContainsKey(Name);
		}

		public bool HasPart(string Name)
		{
			return this.PartsByName != null && this.PartsByName.ContainsKey(Name);
		}

		public bool HasSkill(string Name)
		{
			return this.HasPart(Name);
		}

		/// <summary>
		/// Looks the part up by the type's class name, so a part is found only when its Name equals
		/// that name; a missing part gives null.
		/// </summary>
		public T GetPart<T>() where T : IPart
		{
			IPart part;
			if (this.PartsByName.TryGetValue(typeof(T).Name, out part))
			{
				return part as T;
			}
			return default(T);
		}

		public IPart GetPart(string Name)
		{
			IPart result;
			if (this.PartsByName.TryGetValue(Name, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// "-" and empty names are ignored. Names are resolved inside the QualeVel.Parts namespace,
		/// and duplicates are skipped before any instance is made.
		/// </summary>
		public void AddPart(string PartType)
		{
			if (PartType == "-")
			{
				return;
			}
			if (string.IsNullOrEmpty(PartType))
			{
				return;
			}
			if (this.PartsByName.ContainsKey(PartType))
			{
				return;
			}
			string TypeName = "QualeVel.Parts." + PartType;
			Type type = Type.GetType(TypeName);
			if (type == null)
			{
				Debug.LogError("Unknown part " + TypeName + "!");
				return;
			}
			IPart p = (IPart)Activator.CreateInstance(type);
			this.AddPart(p);
		}

		/// <summary>
		/// Adds to both collections and sets ParentObject before Register, so Register can use the
		/// parent. A part whose Name is already present is ignored.
		/// </summary>
		public void AddPart(IPart P)
		{
			if (P == null)
			{
				return;
			}
			if (this.PartsByName == null)
			{
				this.PartsByName = new Dictionary<string, IPart>();
			}
			if (this.Parts == null)
			{
				this.Parts = new List<IPart>();
			}
			if (this.PartsByName.ContainsKey(P.Name))
			{
				return;
			}
			this.PartsByName.Add(P.Name, P);
			this.Parts.Add(P);
			P.ParentObject = this;
			P.Register(this);
		}

		/// <summary>
		/// Besides unregistering and removing the part, every event list drops all listeners whose
		/// Name matches, including duplicate registrations.
		/// </summary>
		public void RemovePart(IPart P)
		{
			if (P == null)
			{
				return;
			}
			P.Unregister(P.ParentObject);
			this.PartsByName.Remove(P.Name);
			this.Parts.Remove(P);
			if (this.RegisteredPartEvents != null)
			{
				foreach (List<IPart> Listeners in this.RegisteredPartEvents.Values)
				{
					List<IPart> Matching = new List<IPart>();
					foreach (IPart Listener in Listeners)
					{
						if (Listener.Name == P.Name)
						{
							Matching.Add(Listener);
						}
					}
					foreach (IPart Listener in Matching)
					{
						Listeners.Remove(Listener);
					}
				}
			}
		}

		public void LoadBlueprint()
		{
			foreach (IPart current in this.PartsByName.Values)
			{
				current.LoadBlueprint();
			}
		}

		/// <summary>
		/// Order matters. "Destroyed" is fired while listeners still work; Dead is set so the actor
		/// cannot be shown again; the controller and cell are detached; bones and GO are destroyed;
		/// bDestroyed is set last, after which FireEvent, After and Update do nothing.
		/// </summary>
		public void Destroy()
		{
			this.FireEvent("Destroyed");
			this.Dead = true;
			if (AdventureController.Controller != null)
			{
				AdventureController.Controller.ActorDestroyed(this);
			}
			if (this.CurrentCell != null)
			{
				this.CurrentCell.RemoveActor(this);
			}
			// Spriter animation bones are released rather than destroyed; every other bone is
			// destroyed.
			foreach (Bone current in this.pPhysics.Skeleton.Bones)
			{
				SpriterAnimationBone spriterAnimationBone = current as SpriterAnimationBone;
				if (spriterAnimationBone != null)
				{
					spriterAnimationBone.Release();
				}
				else
				{
					current.Destroy();
				}
			}
			if (this.pPhysics.Skeleton.NamedBones != null)
			{
				foreach (Bone NamedBone in this.pPhysics.Skeleton.NamedBones.Values)
				{
					NamedBone.Destroy();
				}
			}
			UnityEngine.Object.Destroy(this.GO);
			this.GO = null;
			this.bDestroyed = true;
		}
	}
}
