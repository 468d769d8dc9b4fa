using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QualeVel.Parts;
using QualeVel.Particles;

namespace QualeVel
{
	/// <summary>
	/// The dungeon scene's controller: builds each level of the current dungeon, holds the hero
	/// (stamina, XP, item slot, abilities), runs the turns of the hero and of the active actors,
	/// and ends the run on the results screen.
	/// </summary>
	public class AdventureController : GameController
	{
		public enum DungeonDifficulty { Easy, Hard, Savage }

		/// <summary>
		/// One line of the results screen (an item or a jewel award).
		/// </summary>
		public class CollectionEntry
		{
			public string Message;

			public CollectionEntry(string _Message)
			{
				Message = _Message;
			}
		}

		enum TurnPhase { Loading, PlayerBegin, Player, PlayerEnd, Others, Finished }

		public static AdventureController Controller;

		/// <summary>
		/// The full dungeon ID, e.g. "Woods1_Easy", and the level being played (from 1).
		/// </summary>
		public static string _CurrentDungeon = "Woods1_Easy";
		public static int _CurrentLevel = 1;
		public static Map CurrentMap_;

		/// <summary>
		/// How far the hero sees, in cells.
		/// </summary>
		public static int Visibility = 5;

		/// <summary>
		/// The equipment the run started with, for Try Again.
		/// </summary>
		public static string OriginalWeapon;
		public static string OriginalArmor;
		public static string OriginalAccessory;
		public static string OriginalConsumable;

		public ViewManager Views;
		public AdventuringClass PlayerClass;

		public int MaxStamina = 5;
		int _Stamina = 5;
		public int XP = 0;
		public int XPLevel = 1;

		/// <summary>
		/// Items that flew to the hero ("Equipment:ID" or "Consumable:ID"), handed out in Update.
		/// </summary>
		public Queue<string> ItemQueue = new Queue<string>();
		string _ItemSlot = string.Empty;
		bool bItemFromStock = false;
		public int UsesLeft = 1;

		/// <summary>
		/// The potion or scroll the hero carries (empty for none). A new one lasts one use, or
		/// two with the alchemist's vial. One carried in from the town's stock is taken from it
		/// once it leaves the slot.
		/// </summary>
		public string ItemSlot
		{
			get { return _ItemSlot; }
			set
			{
				if (bItemFromStock && value != _ItemSlot)
				{
					Rules.AddConsumable(_ItemSlot, -1);
					bItemFromStock = false;
				}
				if (value != _ItemSlot && value != string.Empty)
				{
					UsesLeft = Player.HasPart("AccessorymodAlchemistsVial") ? 2 : 1;
				}
				_ItemSlot = value;
			}
		}

		public GameObject LevelText;
		string _LoadingStatus = string.Empty;

		public bool bStarted = false;
		public bool bUsingDoor = false;
		public bool bLoadNextMap = false;
		public bool Closing = false;
		public float CloseCountdown = 0;
		public bool IDKFA = false;

		public List<string> AwardsCollected = new List<string>();
		public int RewardGoldCollected = 0;
		public int GoldCollected = 0;
		public int JewelsCollected = 0;
		public List<CollectionEntry> ItemEntries = new List<CollectionEntry>();
		public List<CollectionEntry> JewelEntries = new List<CollectionEntry>();

		TurnPhase Phase = TurnPhase.Loading;
		List<Actor> ActiveActors = new List<Actor>();
		List<Actor> NextTurnActors = new List<Actor>();
		List<Actor> TurnActors = new List<Actor>();
		HashSet<Actor> SeenActors = new HashSet<Actor>();
		int TurnIndex = 0;
		bool bHastedMoveTaken = false;
		Actor ActingActor = null;
		float DoorCountdown = 2.0f;
		float LevelTextCountdown = 0;

		public static string CurrentDungeon
		{
			get { return _CurrentDungeon; }
		}

		public static DungeonBlueprint CurrentDungeonBlueprint
		{
			get { return DungeonFactory.Factory.Dungeons[_CurrentDungeon]; }
		}

		public static DungeonDifficulty CurrentDifficulty
		{
			get
			{
				if (_CurrentDungeon.EndsWith("_Savage"))
				{
					return DungeonDifficulty.Savage;
				}
				if (_CurrentDungeon.EndsWith("_Hard"))
				{
					return DungeonDifficulty.Hard;
				}
				return DungeonDifficulty.Easy;
			}
		}

		public Map CurrentMap
		{
			get { return CurrentMap_; }
		}

		/// <summary>
		/// The ability the hero's moves and attacks use (the class's basic attack by default).
		/// </summary>
		public BaseAdventuringAbility SelectedAbility
		{
			get { return PlayerClass.SelectedAbility; }
		}

		public int Stamina
		{
			get { return _Stamina; }
			set { _Stamina = Mathf.Clamp(value, 0, MaxStamina); }
		}

		/// <summary>
		/// The loading text, shown in LevelText while a level is built.
		/// </summary>
		public string LoadingStatus
		{
			get { return _LoadingStatus; }
			set
			{
				_LoadingStatus = value;
				if (LevelText != null && Phase == TurnPhase.Loading)
				{
					SetLevelText(value);
				}
			}
		}

		// Loot tables: the equipment blueprints of each kind (tag IsWeapon, IsArmor or IsAccessory)
		// whose "LootTier" tag is 1, 2 or 3.
		public static List<string> WeaponLootTable1 { get { return LootTable("IsWeapon", "1"); } }
		public static List<string> WeaponLootTable2 { get { return LootTable("IsWeapon", "2"); } }
		public static List<string> WeaponLootTable3 { get { return LootTable("IsWeapon", "3"); } }
		public static List<string> ArmorLootTable1 { get { return LootTable("IsArmor", "1"); } }
		public static List<string> ArmorLootTable2 { get { return LootTable("IsArmor", "2"); } }
		public static List<string> ArmorLootTable3 { get { return LootTable("IsArmor", "3"); } }
		public static List<string> AccessoryLootTable1 { get { return LootTable("IsAccessory", "1"); } }
		public static List<string> AccessoryLootTable2 { get { return LootTable("IsAccessory", "2"); } }
		public static List<string> AccessoryLootTable3 { get { return LootTable("IsAccessory", "3"); } }

		static List<string> LootTable(string Kind, string Tier)
		{
			List<string> Items = new List<string>();
			foreach (ActorBlueprint B in ActorFactory.Factory.Blueprints.Values)
			{
				if (B.HasTag(Kind) && B.GetTag("LootTier", string.Empty) == Tier)
				{
					Items.Add(B.Name);
				}
			}
			return Items;
		}

		/// <summary>
		/// A monster of the current dungeon, rolled from its monster encounter.
		/// </summary>
		public static string GetRandomMonster()
		{
			return EncounterManager.RollOneFrom(CurrentDungeonBlueprint.Monsters);
		}

		/// <summary>
		/// A feature (chest, jar, shrine, ...) of the current dungeon, rolled from its feature
		/// encounter.
		/// </summary>
		public static string GetRandomFeature()
		{
			return EncounterManager.RollOneFrom(CurrentDungeonBlueprint.Features);
		}

		void Awake()
		{
			Controller = this;
			CurrentController = this;
		}

		IEnumerator Start()
		{
			MapCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
			UICamera = GameObject.Find("_UICamera").GetComponent<Camera>();

			EncounterManager.Init();
			ParticleManager.Init(300);
			ViewDungeon.CompassSize = Rules.GetPrefInt("CompassSize", 0);

			OriginalWeapon = PickEquipmentView.Weapon;
			OriginalArmor = PickEquipmentView.Armor;
			OriginalAccessory = PickEquipmentView.Accessory;
			OriginalConsumable = PickEquipmentView.Consumable;
			Combat.KilledThisDungeon = 0;

			CreatePlayer();

			LevelText = AssetManager.MediumFontInstance;
			LevelText.name = "LevelText";
			LevelText.transform.position = new Vector3(UICamera.transform.position.x, UICamera.transform.position.y, 100);

			Views = new ViewManager("Adventure");
			Views.Init(UICamera.gameObject);
			Views.OnCommand += Views_OnCommand;
			Views.AddView("Dungeon", 1, new ViewDungeon());
			Views.AddView("DungeonComplete", 2, new DungeonCompleteView());
			Views.AddView("System", 3, new ViewSystem());
			Views.AddView("Blank", 4, new ViewBlank());
			Views.AddView("FadeToBlack", 5, new ViewFadeToBlack());
			Views.AddView("TargetedAbility", 6, new ViewTargetedAbility());
			Views.AddView("UseItem", 7, new ViewUseItem());
			Views.AddView("AdventureDebug", 8, new ViewAdventureDebug());
			Views.AddView("BuyKeys", 9, new ViewBuyKeys());
			Views.AddView("Bindings", 10, new ViewBindings());
			Views.SetView("Blank");

			FingerGestures.OnFingerDown += Views.OnFingerDown;
			FingerGestures.OnFingerUp += Views.OnFingerUp;
			FingerGestures.OnTap += Views.OnTap;
			FingerGestures.OnDragBegin += Views.OnDragBegin;
			FingerGestures.OnDragMove += Views.OnDragMove;
			FingerGestures.OnDragEnd += Views.OnDragEnd;
			FingerGestures.OnSwipe += Views.OnSwipe;

			yield return LoadLevel();
			bStarted = true;
		}

		void OnDestroy()
		{
			if (Views != null)
			{
				FingerGestures.OnFingerDown -= Views.OnFingerDown;
				FingerGestures.OnFingerUp -= Views.OnFingerUp;
				FingerGestures.OnTap -= Views.OnTap;
				FingerGestures.OnDragBegin -= Views.OnDragBegin;
				FingerGestures.OnDragMove -= Views.OnDragMove;
				FingerGestures.OnDragEnd -= Views.OnDragEnd;
				FingerGestures.OnSwipe -= Views.OnSwipe;
			}
			if (Controller == this)
			{
				Controller = null;
			}
		}

		/// <summary>
		/// The hero of the chosen class, wearing the picked equipment (each piece adds the part its
		/// blueprint names) and holding the picked consumable.
		/// </summary>
		void CreatePlayer()
		{
			Player = ActorFactory.CreateActor("Player");
			Player.GetPart<Combat>().UpdateHearts();
			foreach (string Item in new string[] { PickEquipmentView.Weapon, PickEquipmentView.Armor, PickEquipmentView.Accessory })
			{
				if (String.IsNullOrEmpty(Item))
				{
					continue;
				}
				ActorBlueprint B = ActorFactory.Factory.Blueprints[Item];
				Player.AddPart(B.GetTag("WeaponPart", string.Empty));
				Player.AddPart(B.GetTag("ArmorPart", string.Empty));
				Player.AddPart(B.GetTag("AccessoryPart", string.Empty));
			}
			if (!String.IsNullOrEmpty(PickEquipmentView.Consumable) && Rules.GetConsumableCount(PickEquipmentView.Consumable) > 0)
			{
				ItemSlot = PickEquipmentView.Consumable;
				bItemFromStock = true;
			}
			PlayerClass = new AdventuringClass(PickClassView.SelectedClass);
		}

		/// <summary>
		/// Builds the current level (dropping the old one), places the hero on its start and hands
		/// the first turn to the hero.
		/// </summary>
		IEnumerator LoadLevel()
		{
			Phase = TurnPhase.Loading;
			LevelText.renderer.enabled = true;
			LoadingStatus = "Loading...";
			if (CurrentMap_ != null)
			{
				Player.CurrentCell = null;
				CurrentMap_.Destroy();
				FogManager.ClearFogObjects();
				ParticleManager.Clear();
			}
			ActiveActors.Clear();
			NextTurnActors.Clear();
			SeenActors.Clear();
			ActingActor = null;

			Map M = new Map();
			CurrentMap_ = M;
			Cell Start = LevelBuilder.Build(M, CurrentDungeonBlueprint, _CurrentLevel);
			yield return M.Create();
			LevelBuilder.Script(M, CurrentDungeonBlueprint, Player);

			FogManager.CreateFogObject(M.Width, M.Height, -50, "Textures/fogofwar", FogLayerType.FogOfWar);
			foreach (Cell C in M.AllCells)
			{
				foreach (Actor A in C.Actors)
				{
					FogManager.AddObject(A);
				}
			}
			FogManager.BeginLevel();

			Start.AddActor(Player);
			Player.pPhysics.HurryWalk();
			Player.CenterCamera();

			if (_CurrentLevel == 1)
			{
				SetLevelText(CurrentDungeonBlueprint.Title);
			}
			else
			{
				SetLevelText("Level " + _CurrentLevel);
			}
			LevelTextCountdown = 2.0f;

			Views.SetView("Dungeon");
			Phase = TurnPhase.PlayerBegin;
		}

		void SetLevelText(string Text)
		{
			exSpriteFont Font = LevelText.GetComponent<exSpriteFont>();
			Font.text = Text;
			Font.Commit();
		}

		void Update()
		{
			GameTime += Time.deltaTime;
			if (Views == null)
			{
				return;
			}

			Views.Update();
			if (Input.anyKeyDown)
			{
				Views.AnyKeyDown();
			}
			// K opens the key shop (the gold chest's dialog) over the dungeon.
			if (Input.GetKeyDown(KeyCode.K) && Views.CurrentView.ViewID == "Dungeon")
			{
				Views.SetView("BuyKeys");
			}
			float Wheel = Input.GetAxis("Mouse ScrollWheel");
			if (Wheel != 0)
			{
				Views.CurrentView.OnWheel(Wheel);
			}

			SoundManager.Update();
			ParticleManager.Update();
			if (Phase != TurnPhase.Loading)
			{
				FogManager.FrameUpdate();
			}

			if (LevelTextCountdown > 0)
			{
				LevelTextCountdown -= Time.deltaTime;
				if (LevelTextCountdown <= 0)
				{
					LevelText.renderer.enabled = false;
				}
			}

			if (!bStarted || Phase == TurnPhase.Loading || Phase == TurnPhase.Finished)
			{
				return;
			}

			if (Closing)
			{
				CloseCountdown -= Time.deltaTime;
				if (CloseCountdown <= 0)
				{
					Closing = false;
					Finish(DungeonFinishState.Lost);
				}
				return;
			}

			if (bUsingDoor)
			{
				DoorCountdown -= Time.deltaTime;
				if (DoorCountdown <= 0)
				{
					bUsingDoor = false;
					DungeonCompleteView Complete = (DungeonCompleteView)Views["DungeonComplete"];
					if (Complete.FinishState == DungeonFinishState.Won)
					{
						GrantWinRewards();
					}
					Finish(Complete.FinishState);
				}
				return;
			}

			if (bLoadNextMap)
			{
				bLoadNextMap = false;
				_CurrentLevel++;
				StartCoroutine(LoadLevel());
				return;
			}

			HandleItemQueue();

			// The world waits while another view (an item, a chat, the options) is open.
			if (Views.CurrentView.ViewID != "Dungeon")
			{
				return;
			}

			RunTurns();
		}

		void LateUpdate()
		{
			if (Views != null)
			{
				Views.LateUpdate();
			}
		}

		/// <summary>
		/// Steps the turns as far as they go this frame: the hero's turn waits for input, and each
		/// other actor's turn waits until it is done (its attack and animations have played).
		/// </summary>
		void RunTurns()
		{
			while (true)
			{
				if (Player.Dead || Player.bDestroyed)
				{
					return;
				}
				switch (Phase)
				{
					case TurnPhase.PlayerBegin:
						if (Player.IsWaiting())
						{
							return;
						}
						Combat.KilledThisTurn = 0;
						Combat.AlliesKilledThisTurn = 0;
						Player.pPhysics.bMoved = false;
						Player.pPhysics.bWaited = false;
						BeginTurn(Player);
						CheckSeen();
						Phase = TurnPhase.Player;
						break;

					case TurnPhase.Player:
						if (!Player.pPhysics.bActed)
						{
							return;
						}
						Phase = TurnPhase.PlayerEnd;
						break;

					case TurnPhase.PlayerEnd:
						if (!Player.DoneWithTurn())
						{
							return;
						}
						Player.FireEvent("EndTurn");
						CheckSeen();
						// A hasted hero moves twice before the others take their turns.
						if (Player.HasEffect("Hasted") && !bHastedMoveTaken)
						{
							bHastedMoveTaken = true;
							Player.pPhysics.bActed = false;
							Player.pPhysics.bMoved = false;
							Player.pPhysics.bWaited = false;
							Phase = TurnPhase.Player;
							break;
						}
						bHastedMoveTaken = false;
						ActiveActors.AddRange(NextTurnActors);
						NextTurnActors.Clear();
						TurnActors = new List<Actor>(ActiveActors);
						TurnIndex = 0;
						ActingActor = null;
						Phase = TurnPhase.Others;
						break;

					case TurnPhase.Others:
						if (ActingActor != null)
						{
							if (!ActingActor.DoneWithTurn())
							{
								return;
							}
							ActingActor.FireEvent("EndTurn");
							ActingActor = null;
						}
						if (TurnIndex >= TurnActors.Count)
						{
							Phase = TurnPhase.PlayerBegin;
							// One round a frame at most.
							return;
						}
						Actor A = TurnActors[TurnIndex];
						if (A.bDestroyed || A.Dead || A.CurrentCell == null)
						{
							TurnIndex++;
							break;
						}
						if (A.IsWaiting())
						{
							return;
						}
						TurnIndex++;
						BeginTurn(A);
						if (!A.pPhysics.bActed)
						{
							A.FireEvent("AITakeAction");
						}
						// An actor with nothing to do this turn is done with it.
						if (!A.pPhysics.bActed)
						{
							A.pPhysics.bActed = true;
						}
						ActingActor = A;
						break;
				}
			}
		}

		/// <summary>
		/// The start of an actor's turn: its effects tick (BeforeBeginTurn), then BeginTurn, then the
		/// things in its cell see it there. Any of them may use up the turn by setting bActed.
		/// </summary>
		void BeginTurn(Actor A)
		{
			A.pPhysics.bActed = false;
			A.FireEvent("BeforeBeginTurn");
			A.FireEvent("BeginTurn");
			if (A.CurrentCell != null)
			{
				foreach (Actor Other in A.CurrentCell.Actors.ToArray())
				{
					if (Other != A)
					{
						Other.FireEvent(new ActorEvent("ActorBeginingTurnInCell", "Actor", A));
					}
				}
			}
		}

		/// <summary>
		/// Every actor the hero sees for the first time is told so ("Seen"); monsters then join the
		/// turns.
		/// </summary>
		void CheckSeen()
		{
			if (Player.CurrentCell == null)
			{
				return;
			}
			foreach (Cell C in Player.CurrentCell.GetAdjacentCells(Visibility, true))
			{
				if (!C.Visible)
				{
					continue;
				}
				foreach (Actor A in C.Actors.ToArray())
				{
					if (A != Player && !SeenActors.Contains(A))
					{
						SeenActors.Add(A);
						A.FireEvent("Seen");
					}
				}
			}
		}

		/// <summary>
		/// The hero's move in a direction ("N", "S", "E", "W"), if it is the hero's turn.
		/// </summary>
		public void PlayerMove(string Direction)
		{
			if (Phase != TurnPhase.Player || !Player.AllowedToAct())
			{
				return;
			}
			Player.FireEvent(new ActorEvent("CommandMove", "Direction", Direction));
		}

		/// <summary>
		/// The hero lets the turn pass, if it is the hero's turn.
		/// </summary>
		public void PlayerWait()
		{
			if (Phase != TurnPhase.Player || !Player.AllowedToAct())
			{
				return;
			}
			if (!Player.FireEvent("BeforeWait"))
			{
				return;
			}
			Player.pPhysics.bWaited = true;
			Player.pPhysics.bActed = true;
		}

		public bool IsPlayerTurn()
		{
			return Phase == TurnPhase.PlayerBegin || Phase == TurnPhase.Player || Phase == TurnPhase.PlayerEnd;
		}

		public bool IsPlayerOrAllyTurn()
		{
			return IsPlayerTurn() || (ActingActor != null && !ActingActor.IsHostile());
		}

		/// <summary>
		/// The actor takes turns from now on; with bNextTurn, from the next round (an actor made
		/// during the others' turns does not act in the same round).
		/// </summary>
		public void AddActiveActor(Actor A, bool bNextTurn = false)
		{
			if (A == null || A == Player || ActiveActors.Contains(A) || NextTurnActors.Contains(A))
			{
				return;
			}
			if (bNextTurn)
			{
				NextTurnActors.Add(A);
			}
			else
			{
				ActiveActors.Add(A);
			}
		}

		/// <summary>
		/// Called by Actor.Destroy: the actor leaves the turns and the fog's lit list.
		/// </summary>
		public void ActorDestroyed(Actor A)
		{
			ActiveActors.Remove(A);
			NextTurnActors.Remove(A);
			SeenActors.Remove(A);
			FogManager.RemoveActor(A);
		}

		/// <summary>
		/// Adds XP; every 100 times the hero's level gives a level: one more level, full health.
		/// </summary>
		public void GrantXP(int Amount)
		{
			XP += Amount;
			while (XP >= XPForNextLevel())
			{
				XP -= XPForNextLevel();
				XPLevel++;
				Combat C = Player.GetPart<Combat>();
				C.Health = C._MaxHealth;
				SoundManager.PlaySound("LevelUp");
				ViewEffects.FloatingBannerText("Level up! You are now level " + XPLevel + ".");
			}
		}

		public int XPForNextLevel()
		{
			return 100 * XPLevel;
		}

		public int GetDisplayLowerDamage()
		{
			if (SelectedAbility != null)
			{
				return SelectedAbility.GetLowerDamage();
			}
			return PlayerClass.GetLowerDamage();
		}

		public int GetDisplayUpperDamage()
		{
			if (SelectedAbility != null)
			{
				return SelectedAbility.GetUpperDamage();
			}
			return PlayerClass.GetUpperDamage();
		}

		/// <summary>
		/// World units per screen pixel of the UI camera.
		/// </summary>
		public Vector2 GetOnePix()
		{
			float Height = UICamera.orthographicSize * 2;
			return new Vector2(Height / Screen.height, Height / Screen.height);
		}

		/// <summary>
		/// Loot from a cell: Gold coins that fly to the hero, and what the encounter named by Type
		/// rolls ("Table:Name" names the encounter, any other type the encounter "Loot_Type"):
		/// items fly to the hero, anything else is put on a free cell nearby. A first boss win also
		/// gives a piece of equipment of the dungeon's loot tier.
		/// </summary>
		public void SpawnLoot(Cell C, int Gold, string Type = "")
		{
			if (C == null)
			{
				return;
			}
			Vector3 From = new Vector3(C.Center.x, C.Center.y + 32, 5);
			Vector3 To = new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32, 5);
			for (int i = 0; i < Gold; i++)
			{
				ParticleManager.AddSpliner("TownUIAtlas1,icon_coin", From, To, 0.75f + Rules.Random(1, 5) / 10f, "Coin", 1f);
			}
			GoldCollected += Gold;

			if (Type == "FirstTimeBoss")
			{
				List<string> Equipment = LootTable("IsWeapon", CurrentDungeonBlueprint.LootTier.ToString());
				Equipment.AddRange(LootTable("IsArmor", CurrentDungeonBlueprint.LootTier.ToString()));
				Equipment.AddRange(LootTable("IsAccessory", CurrentDungeonBlueprint.LootTier.ToString()));
				if (Equipment.Count > 0)
				{
					string Item = Equipment[Rules.Random(0, Equipment.Count - 1)];
					ParticleManager.AddSpliner(ActorFactory.Factory.Blueprints[Item].GetTag("Image", string.Empty), From, To, 0.85f + Rules.Random(1, 5) / 10f, "CollectLog", 1f, "Equipment:" + Item);
				}
			}

			string Encounter = Type.StartsWith("Table:") ? Type.Substring("Table:".Length) : "Loot_" + Type;
			if (!EncounterManager.Encounters.ContainsKey(Encounter))
			{
				return;
			}
			foreach (string Item in EncounterManager.Generate(Encounter))
			{
				ActorBlueprint B = ActorFactory.Factory.Blueprints[Item];
				string Kind = null;
				if (B.HasTag("IsWeapon") || B.HasTag("IsArmor") || B.HasTag("IsAccessory"))
				{
					Kind = "Equipment:";
				}
				else if (B.HasTag("IsConsumable"))
				{
					Kind = "Consumable:";
				}
				if (Kind != null)
				{
					ParticleManager.AddSpliner(B.GetTag("Image", string.Empty), From, To, 0.85f + Rules.Random(1, 5) / 10f, "CollectLog", 1f, Kind + Item);
				}
				else
				{
					Cell Free = C.IsReallyEmpty() ? C : C.GetReallyEmptyCellWithin(1);
					if (Free != null)
					{
						Free.AddActor(Item);
					}
				}
			}
		}

		/// <summary>
		/// Puts a new actor of the blueprint on a random free floor cell at least MinDistance cells
		/// from the hero; null when there is none.
		/// </summary>
		public Actor Place(string Blueprint, int MinDistance)
		{
			List<Cell> Cells = new List<Cell>();
			foreach (Cell C in CurrentMap.AllCells)
			{
				if (C.IsReallyEmpty() && C.DistanceTo(Player.CurrentCell) >= MinDistance)
				{
					Cells.Add(C);
				}
			}
			if (Cells.Count == 0)
			{
				return null;
			}
			return Cells[Rules.Random(0, Cells.Count - 1)].AddActor(Blueprint);
		}

		/// <summary>
		/// Items that reached the hero: equipment is kept (it is in the town's inventory from now
		/// on and listed on the results screen), a consumable is offered to use, keep or cash.
		/// </summary>
		void HandleItemQueue()
		{
			if (ItemQueue.Count == 0 || Views.CurrentView.ViewID != "Dungeon")
			{
				return;
			}
			string Entry = ItemQueue.Dequeue();
			string Item = Entry.Substring(Entry.IndexOf(':') + 1);
			if (Entry.StartsWith("Equipment:"))
			{
				string Name = ActorFactory.Factory.Blueprints[Item].GetTag("DisplayName", Item);
				Rules.AddItem(Item);
				ItemEntries.Add(new CollectionEntry(Name));
				ViewEffects.FloatingBannerText("You found " + Name + "!");
			}
			else if (Entry.StartsWith("Consumable:"))
			{
				ViewUseItem Use = (ViewUseItem)Views["UseItem"];
				Use.InventoryItem = false;
				Use.Item = Item;
				Views.SetView("UseItem");
			}
		}

		/// <summary>
		/// The jewels for beating the dungeon.
		/// </summary>
		void GrantWinRewards()
		{
			int Jewels = CurrentDungeonBlueprint.WinJewel.Roll();
			if (Jewels > 0)
			{
				JewelsCollected += Jewels;
				Rules.AddResource("Jewel", Jewels);
				JewelEntries.Add(new CollectionEntry(Jewels + " for beating " + CurrentDungeonBlueprint.Title));
			}
		}

		/// <summary>
		/// Ends the run on the results screen.
		/// </summary>
		void Finish(DungeonFinishState State)
		{
			Phase = TurnPhase.Finished;
			LevelText.renderer.enabled = false;
			((DungeonCompleteView)Views["DungeonComplete"]).FinishState = State;
			Views.SetView("DungeonComplete");
		}

		/// <summary>
		/// The commands no view took: Flee, the options ("Options"), and on the hero's turn the item slot ("UseItem") and the ability buttons ("Ability_" +
		/// command, to the class).
		/// </summary>
		public void Views_OnCommand(string Command)
		{
			if (Command == "Flee")
			{
				Finish(DungeonFinishState.Fled);
				return;
			}
			if (Command == "Options")
			{
				ViewSystem.Mode = "Dungeon";
				Views.SetView("System");
				return;
			}
			if (Phase != TurnPhase.Player)
			{
				return;
			}
			if (Command == "UseItem")
			{
				if (ItemSlot == string.Empty)
				{
					return;
				}
				ViewUseItem Use = (ViewUseItem)Views["UseItem"];
				Use.InventoryItem = true;
				Use.Item = ItemSlot;
				Views.SetView("UseItem");
				return;
			}
			PlayerClass.OnCommand(Command);
		}

		/// <summary>
		/// Back to the class's basic melee attack (ability slot 0).
		/// </summary>
		public void SelectDefaultMelee()
		{
			PlayerClass.Select(PlayerClass._Abilites[0]);
		}

		/// <summary>
		/// Leaves the dungeon for the named scene ("Town", "Adventure" to start again, "Main Menu").
		/// </summary>
		public void Close(string Scene)
		{
			bStarted = false;
			Phase = TurnPhase.Finished;
			FogManager.ClearFogObjects();
			CurrentMap_ = null;
			Application.LoadLevel(Scene);
		}
	}
}
