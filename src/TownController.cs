using System;
using System.Collections.Generic;
using QualeVel;
using QualeVel.Parts;
using QualeVel.Particles;
using UnityEngine;

/// <summary>
/// The town scene's controller (the scene's GameController), on the scene's "TownController" object; the scene
/// also has the "Main Camera" and "_UICamera" cameras. It loads the game's data, owns the town's views and feeds
/// them the frame and the input, and keeps the town map (the buildings and other placed things, the villagers),
/// the quest messages and the town music.
/// </summary>
public class TownController : GameController
{
	public static TownController Instance;

	/// <summary>Seconds to hold back quest-complete messages (a building has just been finished).</summary>
	public static float DelayQuestComplete;

	public const string TownMusic = "Town";

	public ViewManager Views;
	public TownMap Map;
	public GameObject MainCamera;
	public bool bStarted;
	/// <summary>Seconds until the town music fades back in.</summary>
	public float NextMusicFade;
	public string CurrentView;

	public GameObject TownIso
	{
		get
		{
			return Map.Iso;
		}
	}

	/// <summary>How far the player has come through the tutorial (a fresh game is at 0).</summary>
	public int TutorialStage
	{
		get
		{
			return Rules.GetPrefInt("TutorialStage", 0);
		}
	}

	void Awake()
	{
		Instance = this;
		CurrentController = this;
	}

	void Start()
	{
		MainCamera = GameObject.Find("Main Camera");
		MapCamera = MainCamera.GetComponent<Camera>();
		UICamera = GameObject.Find("_UICamera").GetComponent<Camera>();

		NewGame();
		LoadData();
		LoadTown();

		Views = new ViewManager("Town");
		Views.Init(UICamera.gameObject);
		RegisterViews();
		Views.OnCommand += Views_OnCommand;
		FingerGestures.OnFingerDown += Views.OnFingerDown;
		FingerGestures.OnFingerUp += Views.OnFingerUp;
		FingerGestures.OnTap += OnTap;
		FingerGestures.OnDragBegin += Views.OnDragBegin;
		FingerGestures.OnDragMove += Views.OnDragMove;
		FingerGestures.OnDragEnd += Views.OnDragEnd;
		FingerGestures.OnSwipe += Views.OnSwipe;
		Views.SetView("Town");

		SoundManager.FadeToMusic(TownMusic);
		bStarted = true;
	}

	/// <summary>
	/// A first start (no "Game1" marker yet): the new game's prefs (Rules.ClearPrefs: the starting equipment, the
	/// Cottage for sale, the marker) and the class a new game plays, the Farmer.
	/// </summary>
	static void NewGame()
	{
		if (!Rules.HasPref("Game1"))
		{
			Rules.ClearPrefs();
			ClassManager.UnlockClass("Farmer");
		}
	}

	/// <summary>
	/// The game's data and settings, loaded as the town opens.
	/// </summary>
	void LoadData()
	{
		InputManager.Init();
		SoundManager.UpdateFromPrefs();
		ClassManager.Init();
		BuildingManager.Init();
		JobController.Init();
		ParticleManager.Init(200);
	}

	/// <summary>
	/// Every screen of the town, by ID. The town view opens first.
	/// </summary>
	void RegisterViews()
	{
		Views.AddView("Town", 1, new ViewTown());
		Views.AddView("System", 2, new ViewSystem());
		Views.AddView("Bindings", 3, new ViewBindings());
		Views.AddView("Blank", 4, new ViewBlank());
		Views.AddView("FadeToBlack", 5, new ViewFadeToBlack());
		Views.AddView("Worldmap", 10, new WorldmapView());
		Views.AddView("PickClass", 11, new PickClassView());
		Views.AddView("PickEquipment", 12, new PickEquipmentView());
		Views.AddView("PickReward", 13, new ViewPickReward());
		Views.AddView("Decorate", 14, new ViewDecorate());
		Views.AddView("PlaceBuilding", 15, new PlaceBuildingView());
		Views.AddView("PickClassAbility", 16, new PickClassAbilityView());
		Views.AddView("BuildingShop", 17, new ViewBuildingShop());
		Views.AddView("AbilityShop", 18, new ViewAbilityShop());
		Views.AddView("ConsumableShop", 19, new ViewConsumableShop());
		Views.AddView("HeroUpgrades", 20, new ViewHeroUpgrades());
		Views.AddView("Achivements", 21, new ViewAchivements());
		Views.AddView("Jobs", 22, new ViewJobs());
		Views.AddView("TownDebug", 30, new ViewTownDebug());
	}

	/// <summary>
	/// The map with what was placed on it, and the unlocked villagers.
	/// </summary>
	void LoadTown()
	{
		Map = new TownMap();
		Map.Load();
		foreach (string[] Entry in Map.SavedBuildings())
		{
			AddBuilding(Entry[1], Convert.ToInt32(Entry[2]), Convert.ToInt32(Entry[3]), Entry[0], true);
		}
		foreach (string Villager in Rules.UnlockedVillagers)
		{
			TownCell Cell = Map.GetRandomKosherCell();
			if (Cell != null)
			{
				AddVillager(Villager, Cell.x, Cell.y);
			}
		}
	}

	void Update()
	{
		GameTime += Time.deltaTime;
		if (!bStarted)
		{
			return;
		}
		Views.Update();
		if (Input.anyKeyDown)
		{
			Views.AnyKeyDown();
		}
		float Wheel = Input.GetAxis("Mouse ScrollWheel");
		if (Wheel != 0f)
		{
			Views.CurrentView.OnWheel(Wheel);
		}
		SoundManager.Update();
		ParticleManager.Update();

		if (DelayQuestComplete > 0f)
		{
			DelayQuestComplete -= Time.deltaTime;
		}
		else if (CurrentView == "Town")
		{
			QuestManager.Update();
		}

		if (NextMusicFade > 0f)
		{
			NextMusicFade -= Time.deltaTime;
			if (NextMusicFade <= 0f)
			{
				SoundManager.FadeToMusic(TownMusic);
			}
		}
	}

	void LateUpdate()
	{
		if (bStarted)
		{
			Views.LateUpdate();
		}
	}

	void OnDestroy()
	{
		if (Views != null)
		{
			FingerGestures.OnFingerDown -= Views.OnFingerDown;
			FingerGestures.OnFingerUp -= Views.OnFingerUp;
			FingerGestures.OnTap -= OnTap;
			FingerGestures.OnDragBegin -= Views.OnDragBegin;
			FingerGestures.OnDragMove -= Views.OnDragMove;
			FingerGestures.OnDragEnd -= Views.OnDragEnd;
			FingerGestures.OnSwipe -= Views.OnSwipe;
		}
		if (Instance == this)
		{
			Instance = null;
		}
		if (CurrentController == this)
		{
			CurrentController = null;
		}
	}

	public void OnViewChanged(string ViewID)
	{
		CurrentView = ViewID;
	}

	/// <summary>
	/// Commands no view took. "Collect" comes from a building's collect marker: its finished job is completed.
	/// </summary>
	void Views_OnCommand(string Command)
	{
		if (Command == "Collect")
		{
			foreach (RaycastHit Hit in MapHits(Input.mousePosition))
			{
				foreach (Actor Building in Map.BuildingsByID.Values)
				{
					CollectTarget Target = Building.GetPart<CollectTarget>();
					if (Target != null && IsCollectMarker(Building, Hit.collider.gameObject))
					{
						JobController.CompleteJob(Target.CollectTargetID, Building.ID);
						return;
					}
				}
			}
		}
	}

	static bool IsCollectMarker(Actor Building, GameObject Hit)
	{
		foreach (string Bone in new string[] { "CollectTarget", "CollectTarget2" })
		{
			if (Building.pPhysics.Skeleton.HasNamedBone(Bone) && Building.pPhysics.Skeleton.NamedBones[Bone].BoneObject == Hit)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// What lies on the town map under a screen point, nearest first.
	/// </summary>
	RaycastHit[] MapHits(Vector3 ScreenPoint)
	{
		Vector3 Point = MainCamera.GetComponent<Camera>().ScreenToWorldPoint(ScreenPoint);
		return Physics.RaycastAll(new Vector3(Point.x, Point.y, -10000f), new Vector3(0f, 0f, 1f));
	}

	/// <summary>
	/// A button standing on the town map (a collect marker, a radial menu's item) is pressed: its command is fired.
	/// </summary>
	bool PressMapButton(RaycastHit Hit)
	{
		string Name = Hit.collider.name;
		if (Name.StartsWith("Command-") || Name.StartsWith("Command{"))
		{
			Views.FireCommand(Name.Split('-')[1]);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A tap no view's button took. The decorate screen has no tap handling of its own: there the tap goes to the
	/// map as its cursor's click would (ClickBuilding, ClickTile).
	/// </summary>
	bool OnTap(Vector2 FingerPos)
	{
		if (Views.OnTap(FingerPos))
		{
			return true;
		}
		ViewDecorate Decorate = Views.CurrentView as ViewDecorate;
		if (Decorate == null)
		{
			return false;
		}
		foreach (RaycastHit Hit in MapHits(FingerPos))
		{
			if (PressMapButton(Hit))
			{
				return true;
			}
			HitTestTag Tag = Hit.collider.GetComponent<HitTestTag>();
			if (Tag != null && Tag.ParentActor != null && Tag.ParentActor.HasPart("Building"))
			{
				// The menu is made afresh, with what the building offers now.
				Decorate.ClickBuilding(null);
				Decorate.ClickBuilding(Tag.ParentActor);
				return true;
			}
		}
		Decorate.ClickBuilding(null);
		Vector2i Tile = CheckTileHit(FingerPos);
		Decorate.ClickTile(Tile.x, Tile.y);
		return true;
	}

	/// <summary>
	/// A tap on the town that no button took: a button on the map is pressed, a villager (or its bubble) is told,
	/// and a building with jobs opens its jobs.
	/// </summary>
	public bool TapTown(Vector2 FingerPos)
	{
		foreach (RaycastHit Hit in MapHits(FingerPos))
		{
			if (PressMapButton(Hit))
			{
				return true;
			}
			HitTestTag Tag = Hit.collider.GetComponent<HitTestTag>();
			if (Tag == null || Tag.ParentActor == null)
			{
				continue;
			}
			if (Tag.ParentActor.HasPart("TownBrain"))
			{
				Tag.ParentActor.GetPart<TownBrain>().Tapped();
				return true;
			}
			if (HasJobs(Tag.ParentActor))
			{
				ViewJobs.BuildingID = Tag.ParentActor.ID;
				Views.SetView("Jobs");
				return true;
			}
		}
		return false;
	}

	static bool HasJobs(Actor Building)
	{
		foreach (string Key in Building.GetBlueprint().Properties.Keys)
		{
			if (Key.StartsWith("Job"))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The town cell under a screen point of the map camera (it may lie off the map).
	/// </summary>
	public Vector2i CheckTileHit(Vector3 ScreenPoint)
	{
		return Map.CellAt(MainCamera.GetComponent<Camera>().ScreenToWorldPoint(ScreenPoint));
	}

	/// <summary>
	/// Places a building (or other placed thing) under the ID and keeps it in the saved town, unless it is being
	/// restored from there (bLoading). A hit on its sprite leads back to it.
	/// </summary>
	public Actor AddBuilding(string Blueprint, int x, int y, string ID, bool bLoading)
	{
		Actor Building = ActorFactory.Factory.CreateObject(Blueprint);
		Building.ID = ID;
		Map.BuildingsByID[ID] = Building;
		MakeHittable(Building);
		Map.bLoading = bLoading;
		Map.GetCell(x, y).AddActor(Building);
		Map.bLoading = false;
		return Building;
	}

	/// <summary>
	/// Places a new building under a new ID and returns the ID; its construction is the caller's. bInstant
	/// finishes its construction at once (with its fanfare if bSound).
	/// </summary>
	public string BuildBuilding(string Blueprint, int x, int y, bool bInstant, bool bSound)
	{
		string ID = Rules.GetNextBuildingID();
		AddBuilding(Blueprint, x, y, ID, false);
		if (bInstant)
		{
			Rules.FinishBuildingConstruction(ID, bSound);
		}
		return ID;
	}

	/// <summary>
	/// A villager with the town villager brain; villagers are not saved with the town.
	/// </summary>
	public Actor AddVillager(string Blueprint, int x, int y)
	{
		Actor Villager = ActorFactory.Factory.CreateObject(Blueprint);
		if (!Villager.HasPart("TownBrain"))
		{
			Villager.AddPart(new TownBrain());
		}
		MakeHittable(Villager);
		Map.GetCell(x, y).AddActor(Villager);
		return Villager;
	}

	/// <summary>
	/// The actor's sprite gets a collider (if it has none) and a tag that leads a hit on it back to the actor.
	/// </summary>
	static void MakeHittable(Actor A)
	{
		GameObject Sprite = A.pPhysics.Skeleton.Bones[0].BoneObject;
		if (Sprite.collider == null)
		{
			Sprite.AddComponent<exCollisionHelper>().AddBoxCollider();
		}
		Sprite.AddComponent<HitTestTag>().ParentActor = A;
	}

	public Actor FindBuildingByID(string ID)
	{
		Actor Building;
		Map.BuildingsByID.TryGetValue(ID, out Building);
		return Building;
	}

	/// <summary>
	/// The first placed building of the blueprint, or null.
	/// </summary>
	public Actor FindBuilding(string Blueprint)
	{
		foreach (Actor Building in Map.BuildingsByID.Values)
		{
			if (Building.Blueprint == Blueprint)
			{
				return Building;
			}
		}
		return null;
	}

	public void NextTutorialStage(int Stage)
	{
		Rules.SetPrefInt("TutorialStage", Stage);
		Rules.FlushPrefs();
	}

	/// <summary>
	/// Lets go of the town before the scene changes: its actors and particles go, what is saved stays.
	/// </summary>
	public void Unload()
	{
		Map.Unload();
		ParticleManager.Release();
	}
}
