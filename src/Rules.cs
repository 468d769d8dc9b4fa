/*
 * Holds the game's shared rules and persistent player state as one static class: random rolls and
 * dice-string parsing, dungeon wins and achievement rewards, resources and costs, building timers,
 * resource nodes, unlocks and inventories. Nearly all state lives in Unity PlayerPrefs and is
 * reached through small helpers. Integers go through the PrefInts cache and resources through
 * ResourceCache, so a read after a write through those helpers sees the new value without asking
 * PlayerPrefs again. Resource nodes, building end times, unlocks and consumables are parsed from
 * delimited strings on first use and rewritten whole on each change. Random, MixRandom, Roll and
 * the dice helpers all draw from the single generator behind Rand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wintellect.PowerCollections;
using System.Reflection;
using UnityEngine;
using QualeVel;
using QualeVel.Particles;

public static class Rules {
	
		public const int HealthTypes = 1;
		public const bool bFourWay = true;
		/// <summary>
		/// Created lazily by Rand and then shared by Random, MixRandom, Roll and the dice helpers,
		/// so they all draw from one sequence.
		/// </summary>
		public static System.Random _Rnd = null;
		public static string[] Resources = new string[2]{"Gold", "Jewel"};
		public static string[] OrdinalDirections = new string[4]{"N","S","E","W"};
		/// <summary>
		/// Order matters: indices 0 to 3 hold the four cardinal letters, which the
		/// cardinal-direction helpers rely on by rolling only 0 to 3.
		/// </summary>
		public static string[] Directions = new string[8]{"N","S","E","W","NW","NE","SE","SW"};

		/// <summary>
		/// Null until first loaded from the "RNodes" preference; GetResourceNodes, AddResourceNode
		/// and RemoveResourceNode load it on demand.
		/// </summary>
		private static List<ResourceNodeEntry> ResourceNodes = null;
		/// <summary>
		/// Maps building ID to construction end time in DateTime ticks; null until the
		/// BuildingEndTimes property loads it.
		/// </summary>
		private static Dictionary<string,long> _BuildingEndTimes = null;
		/// <summary>
		/// Cached screen diagonal in inches; 0 means not yet measured, so it is computed once per
		/// run.
		/// </summary>
		private static float size = 0;
		private static string _Handedness = null;
		/// <summary>
		/// Write-through cache of resource amounts, keyed by the same IDs used in PlayerPrefs.
		/// </summary>
		private static Dictionary<string,int> ResourceCache = new Dictionary<string, int>();
		/// <summary>
		/// Write-through cache for GetPrefInt and SetPrefInt; ClearPrefs empties it.
		/// </summary>
		private static Dictionary<string,int> PrefInts = new Dictionary<string, int>();
		/// <summary>
		/// Each of these stays null until its property parses it from its preference string.
		/// </summary>
		private static List<string> _UnlockedVillagers = null;
		private static List<string> _UnlockedItems = null;
		private static Dictionary<string,int> _ConsumableInventory = null;
		
		public static System.Random Rand {
			get {
				if ( _Rnd == null ) {
					_Rnd = new System.Random();
				}
				return _Rnd;
			}
		}
		
		public static bool IsChristmas {
			get {
				return false;
			}
		}
		
		public static bool IsMerryChristmas {
			get {
				return false;
			}
		}
		
		/// <summary>
		/// True when the player has any one of three frost weapon-mod parts; the flame check below
		/// works the same way with its own three parts.
		/// </summary>
		public static bool HasFreezingWeaponEquipped() {
			if ( AdventureController.Controller.Player.HasPart ("WeaponmodBitingFrost" ) ) return true;
			if ( AdventureController.Controller.Player.HasPart ("WeaponmodFreezing" ) ) return true;
			if ( AdventureController.Controller.Player.HasPart ("WeaponmodFrostbarb" ) ) return true;
			return false;
		}
		
		public static bool HasFlamingWeaponEquipped() {
			if ( AdventureController.Controller.Player.HasPart ("WeaponmodFireWhip" ) ) return true;
			if ( AdventureController.Controller.Player.HasPart ("WeaponmodFlaming" ) ) return true;
			if ( AdventureController.Controller.Player.HasPart ("WeaponmodDancingFlames" ) ) return true;
			return false;
		}

		// Returns the goldcost of an item, modified by upgrades and such.
		public static int AdjustGoldCost( int Cost ) {
			// Each CHEAP level takes 10% off and the result is rounded up: cost 25 at level 3
			// gives 25 × 0.7 = 17.5, returned as 18.
			float m = 1f;
			m -= 0.1f*GetUpgradeLevel("CHEAP");
			return (int)Math.Ceiling(Cost * m);
		}

		public static int GetUpgradeLevel( string UpgradeID ) {
			// Upgrade levels are stored as integer prefs named "UPG_" plus the ID, reading as 0
			// when never set.
			return GetPrefInt("UPG_" + UpgradeID, 0);
		}
		
		public static int SetUpgradeLevel( string UpgradeID, int Level ) {
			SetPrefInt("UPG_" + UpgradeID, Level);
			return Level;
		}
	
		public static string GetItemDescription( string ItemID ) {
			// Unknown IDs get a placeholder instead of reaching the blueprint indexer below.
			if ( !QualeVel.ActorFactory.Factory.Blueprints.ContainsKey ( ItemID ) ) {
				return "<unknown item>";
			}
			if ( QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].HasTag ( "ArmorPart" ) ) {
				// The blueprint tag names a type in QualeVel.Parts whose static GetText
				// supplies the description. If that lookup fails, the method falls through to the
				// next tag.
				try {
					Type T = Type.GetType ("QualeVel.Parts." + QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].GetTag ("ArmorPart", String.Empty));
					if ( T != null ) {
						MethodInfo M = T.GetMethod ("GetText");
						if ( M != null ) {
							return (string)M.Invoke (null,null);
						}
					}
				} catch (Exception e) {
				}
			}
			// The first of the ArmorPart, WeaponPart and AccessoryPart tags that resolves to a
			// type with a static GetText wins; a failed lookup moves on to the next tag.
			if ( QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].HasTag ( "WeaponPart" ) ) {
				try {
					Type T = Type.GetType ("QualeVel.Parts." + QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].GetTag ("WeaponPart", String.Empty));
					if ( T != null ) {
						MethodInfo M = T.GetMethod ("GetText");
						if ( M != null ) {
							return (string)M.Invoke (null,null);
						}
					}
				} catch (Exception e) {
				}
			}
			if ( QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].HasTag ( "AccessoryPart" ) ) {
				try {
					Type T = Type.GetType ("QualeVel.Parts." + QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].GetTag ("AccessoryPart", String.Empty));
					if ( T != null ) {
						MethodInfo M = T.GetMethod ("GetText");
						if ( M != null ) {
							return (string)M.Invoke (null,null);
						}
					}
				} catch (Exception e) {
				}
			}
			// Reached only when no part tag produced text; the plain Text tag comes next, then a
			// fixed fallback string.
			if ( QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].HasTag ( "Text" ) ) {
				return QualeVel.ActorFactory.Factory.Blueprints [ ItemID ].GetTag ( "Text", String.Empty );
			}
			return "A hideous specimen.";
		}

		public static string GetRandomDirection() {
			// Random is inclusive at both ends, so 0 to 7 covers all eight entries of Directions.
			return Directions[Random(0,7)];
		}
		
		public static string[] GetRandomCardinalDirections() {
			// Returns the four cardinal letters in shuffled order, using the PowerCollections
			// shuffle.
			return Algorithms.RandomShuffle ( OrdinalDirections );
		}

		public static string GetRandomCardinalDirection() {
			// Indices 0 to 3 of Directions are N, S, E and W, so only cardinal directions come
			// out.
			return Directions[Random(0,3)];
		}
		
		public static string GetRandomCardinalDirectionExcept( string ExcludeDirection ) {
			// Starting from the excluded value makes the loop roll at least once, and it rerolls
			// until the result differs; with "N" excluded the result is S, E or W.
			string Ord = ExcludeDirection;
			while ( Ord == ExcludeDirection ) {
				Ord = Directions[Random(0,3)];
			}
			return Ord;
		}
		public static bool WonDungeonOnAnyLevel( string ID ) {
			// Builds "<ID>_Easy", "<ID>_Hard" and "<ID>_Savage" and passes each to WonDungeon,
			// which upper-cases the ID part and checks further suffixed keys.
			if ( WonDungeon ( ID + "_Easy" ) ) return true;
			if ( WonDungeon ( ID + "_Hard" ) ) return true;
			if ( WonDungeon ( ID + "_Savage" ) ) return true;
			return false;
		}
		
		public static bool WonDungeon( string ID ) {
			// SetWonDungeon also writes the key with the difficulty suffix stripped, so a win at
			// any difficulty sets this bare key: winning "Woods1_Savage" writes DW_WOODS1.
			if ( PlayerPrefs.HasKey ( "DW_" + ID.ToUpper() ) ) {
				return true;
			}
			if ( PlayerPrefs.HasKey ( "DW_" + ID.ToUpper() + "_Easy" ) ) return true;
			if ( PlayerPrefs.HasKey ( "DW_" + ID.ToUpper() + "_Hard" ) ) return true;
			if ( PlayerPrefs.HasKey ( "DW_" + ID.ToUpper() + "_Savage" ) ) return true;
			return false;
		}
		
		public static bool WonDungeonSavageWithClass ( string ID, string Class ) {
			// Class-specific keys have the form "DW_<CLASS>_<DUNGEON>"; for Wizard and Woods1 this
			// checks DW_WIZARD_WOODS1_SAVAGE.
			if ( PlayerPrefs.HasKey ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper()+"_SAVAGE" ) ) {
				return true;
			}
			return false;
		}
		
		public static bool WonDungeonHardWithClass ( string ID, string Class ) {
			if ( PlayerPrefs.HasKey ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper()+"_HARD" ) ) {
				return true;
			}
			return false;
		}

		public static bool WonDungeonWithClass ( string ID, string Class ) {
			// SetWonDungeon writes the bare per-class key for a win at any difficulty, so this
			// first check alone already answers the question; the suffixed checks follow.
			if ( PlayerPrefs.HasKey ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper() ) ) {
			return true;
			}
			if ( PlayerPrefs.HasKey ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper()+ "_EASY" ) ) {
				return true;
			}
			if ( PlayerPrefs.HasKey ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper()+ "_HARD" ) ) {
				return true;
			}
			if ( PlayerPrefs.HasKey ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper()+ "_SAVAGE" ) ) {
				return true;
			}
			return false;
		}
		
		public static bool WonAllSavageDungeonsWithEveryClass ( ) {
			
			// Requires each of the ten savage dungeons listed here to be won by every class that
			// WonDungeonWithEveryClass checks, stopping at the first miss.
			if ( WonDungeonWithEveryClass ( "Woods1_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Woods2_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Woods3_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Hills1_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Hills2_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Hills3_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Swamp1_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Swamp2_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Swamp3_Savage" ) == false ) return false;
			if ( WonDungeonWithEveryClass ( "Ice1_Savage" ) == false ) return false;
			
			return true;
		}
			
		public static bool WonDungeonWithEveryClass ( string ID ) {
			// Six classes are checked; an ID such as "Woods1_Savage" becomes keys like
			// DW_FARMER_WOODS1_SAVAGE inside WonDungeonWithClass.
			if ( WonDungeonWithClass ( ID, "Farmer" ) == false ) return false;
			if ( WonDungeonWithClass ( ID, "Warrior" ) == false ) return false;
			if ( WonDungeonWithClass ( ID, "Thief" ) == false ) return false;
			if ( WonDungeonWithClass ( ID, "Wizard" ) == false ) return false;
			if ( WonDungeonWithClass ( ID, "Vampire" ) == false ) return false;
			if ( WonDungeonWithClass ( ID, "Archer" ) == false ) return false;
			return true;
		}

		// Set's the player's persistent acheivements and such to reflect the
		// accomplishment. Gives out rewards for new achivements.
		public static void SetWonDungeon( string ID, string Class, bool bDungeonComplete = false ) {
			// Build a list of acheived acheviements.
			Dictionary<string,bool> Old = new Dictionary<string, bool>();
			// The snapshot must be taken before any key below is written, so that comparing
			// afterwards picks out just the achievements this win completed. Achievement IDs must
			// be unique, since Dictionary.Add throws on a repeat.
			foreach ( AchivementInfo A in AchivementManager.Achivements  ) {
				Old.Add ( A.ID, AchivementManager.TestAchivement( A.ID ) );
			}

			// For ID "Woods1_Savage" these writes give DW_WOODS1_SAVAGE and, with the suffix
			// stripped, DW_WOODS1; a Replace whose suffix is absent just rewrites the full key.
			// The same pairs are then written with the class prefix.
			SetPrefInt ( "DW_" + ID.ToUpper(), 1 );
			SetPrefInt ( "DW_" + ID.ToUpper().Replace("_EASY",""), 1 );
			SetPrefInt ( "DW_" + ID.ToUpper().Replace("_HARD",""), 1 );
			SetPrefInt ( "DW_" + ID.ToUpper().Replace("_SAVAGE",""), 1 );
			SetPrefInt ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper(), 1 );
			SetPrefInt ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper().Replace("_EASY",""), 1 );
			SetPrefInt ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper().Replace("_HARD",""), 1 );
			SetPrefInt ( "DW_" + Class.ToUpper() + "_" + ID.ToUpper().Replace("_SAVAGE",""), 1 );

			// Check new accomplishments. Award if new.
			foreach ( string K in Old.Keys ) {
				// Only a change from the snapshot counts, so achievements held before this win are
				// not awarded again.
				if ( AchivementManager.TestAchivement ( K ) != Old [ K ] ) {
					Debug.Log ( "Achivement won: " + K );
					// This achivement is new! Award!
					AchivementInfo A = AchivementManager.AchivementsByID[K];
					try {
						foreach ( string ExactAward in A.Awards.Split(';')) {
							Debug.Log ( "Awarding " + ExactAward );
							if ( !String.IsNullOrEmpty ( ExactAward ) && ExactAward.Contains(":") ) {
								string AType = ExactAward.Split(':')[0];
								string AItem = ExactAward.Split(':')[1];
	
								if ( AType == "M" ) {
									UnlockVillager ( AItem );
								} else if ( AType == "I" ) {
									UnlockItem ( AItem );
								} else if ( AType == "G" ) {
									AddResource ( "Gold", Convert.ToInt32(AItem) );
								}
							}
						}
					} catch ( Exception e ) {
						// A bad entry, such as a non-numeric gold amount, stops the remaining
						// awards of this achievement, but awards already applied stay and the
						// display call below and other achievements still run.
						Debug.LogError ( e.ToString() );
					}
					AchivementManager.AchivementsByID[K].AddAwardsToCompleteDisplay();
				}
			}
			if ( ID.ToUpper().Contains ( "TUTORIAL" ) == false ) {
				// Outside tutorial dungeons, ending with at most one kill recorded in
				// Combat.KilledThisDungeon earns the pacifist platform achievement.
				if ( QualeVel.Parts.Combat.KilledThisDungeon <= 1 ) {
					AchivementManager.SetPlatformAchivement ( "PACIFIST", 100 );
				}
			}

			// Update win-count based achivements.
			if ( ID.Contains("Woods1_Easy")) 
				AchivementManager.SetPlatformAchivement ( "DUNGEON1_EASY", 100 );
			// A harder win also sets the easier platform achievement; these checks match the ID
			// case-sensitively, as passed in.
			if ( ID.Contains("Woods1_Hard")) {
				AchivementManager.SetPlatformAchivement ( "DUNGEON1_EASY", 100 );
				AchivementManager.SetPlatformAchivement ( "DUNGEON1_HARD", 100 );
			}
			if ( ID.Contains("Woods1_Savage")) {
				AchivementManager.SetPlatformAchivement ( "DUNGEON1_EASY", 100 );
				AchivementManager.SetPlatformAchivement ( "DUNGEON1_HARD", 100 );
			}
			if ( ID.Contains("Ice1_Easy")) 
				AchivementManager.SetPlatformAchivement ( "ICE1_EASY", 100 );
			if ( ID.Contains("Ice1_Hard")) {
				AchivementManager.SetPlatformAchivement ( "ICE1_EASY", 100 );
				AchivementManager.SetPlatformAchivement ( "ICE1_HARD", 100 );
			}
			
			// Overall savage achivements.
			if ( bDungeonComplete ) {
				// Each savage dungeon grants its achievement only once every class has won it at
				// savage, and only when bDungeonComplete is set.
				if ( ID.Contains("Woods1_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Woods1_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_1", 100 );
					}
				}
				if ( ID.Contains("Woods2_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Woods2_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_2", 100 );
					}
				}
				if ( ID.Contains("Woods3_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Woods3_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_3", 100 );
					}
				}
				if ( ID.Contains("Swamp1_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Swamp1_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_4", 100 );
					}
				}
				if ( ID.Contains("Swamp2_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Swamp2_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_5", 100 );
					}
				}
				if ( ID.Contains("Swamp3_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Swamp3_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_6", 100 );
					}
				}
				if ( ID.Contains("Hills1_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Hills1_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_7", 100 );
					}
				}
				if ( ID.Contains("Hills2_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Hills2_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_8", 100 );
					}
				}
				if ( ID.Contains("Hills3_Savage") ) {
					if ( WonDungeonWithEveryClass ( "Hills3_Savage" ) ) {
						AchivementManager.SetPlatformAchivement ( "SAVAGE_9", 100 );
					}
				}
				if ( ID.Contains("Ice1_Savage") ) {
					// The Ice1 savage win grants SAVAGE_10 only when every listed savage dungeon
					// has been won by every class, and then also sets both Ice1 platform
					// achievements.
					if ( WonAllSavageDungeonsWithEveryClass() ) {
						AchivementManager.SetPlatformAchivement ( "ICE1_EASY", 100 );
						AchivementManager.SetPlatformAchivement ( "ICE1_HARD", 100 );
						AchivementManager.SetPlatformAchivement ( "SAVAGE_10", 100 );
					}
				}
			}
			
		}

		public static string GetNextBuildingID() {
			// Returns the stored counter and stores it plus one, so the first ID is "0" and IDs do
			// not repeat until prefs are cleared.
			int id = GetPrefInt ( "_BID", 0 );
			SetPrefInt ( "_BID", id + 1 );
			return id.ToString();
		}
		
		public static string GetNextResourceID() {
			int id = GetPrefInt ( "_RID", 0 );
			// Resource IDs wrap: a stored 100001 is reset, so that call returns "0" and stores 1.
			if ( id > 100000 ) id = 0;
			SetPrefInt ( "_RID", id + 1 );
			return id.ToString();
		}

		private static void SaveResourceNodes() {
			if ( ResourceNodes == null ) {
				Debug.LogWarning ( "Tried to save null resourcenodes." );
				return;
			}
			// Each node becomes "ID-ticks-Type-Y" or "...-N" and nodes are joined with commas, as
			// in "7-<ticks>-Gold-Y". LoadResourceNodes splits on the same characters, so ID and
			// Type must contain neither '-' nor ','.
			StringBuilder sb = new StringBuilder(string.Empty);
			int i=0;
			foreach ( ResourceNodeEntry Entry in ResourceNodes ) {
				if ( i > 0 ) sb.Append(",");
				sb.Append ( Entry.ID );
				sb.Append("-");
				sb.Append ( Entry.SpawnTime.Ticks.ToString() );
				sb.Append("-");
				sb.Append ( Entry.Type );
				sb.Append("-");
				if ( Entry.Primary ) sb.Append("Y");
				if ( !Entry.Primary ) sb.Append("N");
				i++;
			}
			SetPrefString ( "RNodes", sb.ToString() );
		}
		
		private static void LoadResourceNodes() {
			// The list is replaced, not merged, and an empty or missing preference leaves it empty
			// rather than null.
			ResourceNodes = new List<ResourceNodeEntry>();
			string data = GetPrefString ( "RNodes", String.Empty );
			if ( data == String.Empty ) return;
			
			string[] entries = data.Split(',');
			foreach ( string entry in entries ) {
				if ( !String.IsNullOrEmpty ( entry ) ) {
			      	string[] bits = entry.Split('-');
					ResourceNodeEntry rne = new ResourceNodeEntry();
					// Fields are read by position, in the order SaveResourceNodes writes them.
					rne.Primary = bits[3] == "Y";
					rne.ID = bits[0];
					rne.Type = bits[2];
					rne.SpawnTime = new DateTime(Convert.ToInt64(bits[1]));
					ResourceNodes.Add ( rne );
				}
			}
		}
		
		public static List<ResourceNodeEntry> GetResourceNodes() {
			if ( ResourceNodes == null ) LoadResourceNodes();
			return ResourceNodes;
		}
		
		public static void AdvanceSoonestNode() {
			// Moves the next pending spawn to now and saves the list; nothing changes when every
			// node's spawn time has already passed.
			ResourceNodeEntry Soon = null;
			foreach ( ResourceNodeEntry Rn in Rules.GetResourceNodes() ) {
				// Only a node still waiting to spawn is taken, the one that spawns soonest.
				if ( Rn.SpawnTime > DateTime.Now && ( Soon == null || Soon.SpawnTime > Rn.SpawnTime ) ) {
					Soon = Rn;
				}
			}
			if ( Soon != null ) {
				Soon.SpawnTime = DateTime.Now;
				SaveResourceNodes();
			}
		}


		public static string ReadableCost( string Cost ) {
			// Only the first non-empty "Resource:Amount" entry is shown, amount first:
			// "Gold:50,Jewel:2" gives "50 Gold". An empty cost gives "nothing".
			string[] Costs = Cost.Split(',');
			foreach ( string C in Costs ) {
				if ( !String.IsNullOrEmpty ( C ) ) {
					String[] R = C.Split(':');
					
					return R[1] + " " + R[0];
				}
			}
			return "nothing";
		}

		public static void AddResourceNode( string Type, bool bPrimary, DateTime SpawnTime ) {
			if ( ResourceNodes == null ) LoadResourceNodes();
			ResourceNodeEntry rne = new ResourceNodeEntry();
			// IDs come from GetNextResourceID, so they are numeric and fit the '-'-separated
			// storage format.
			rne.ID = Rules.GetNextResourceID();
			rne.Primary = bPrimary;
			rne.Type = Type;
			rne.SpawnTime = SpawnTime;
			ResourceNodes.Add ( rne );
			SaveResourceNodes();	
		}

		public static void RemoveResourceNode( string ID ) { 
			if ( ResourceNodes == null ) LoadResourceNodes();
			ResourceNodeEntry Removing = null;
			foreach ( ResourceNodeEntry rn in ResourceNodes ) {
				if ( rn.ID == ID ) {
					Removing = rn;
					break;
				}
			}
			if ( Removing != null ) {
				ResourceNodes.Remove ( Removing );
			}
			// The list is saved even when no node had the ID.
			SaveResourceNodes();
		}
		
		public static bool CheckResources( string Cost, bool Silent = false, bool bItem=false) {
			// An empty or null cost is always affordable.
			if ( string.IsNullOrEmpty ( Cost )) return true;
			
			// Cost is comma-separated "Resource:Amount" pairs, as in "Gold:100,Jewel:2". With
			// bItem, only the Gold amount goes through AdjustGoldCost.
			string[] Costs = Cost.Split(',');
			foreach ( string C in Costs ) {
				string R = C.Split(':')[0];
				int A = Convert.ToInt32(C.Split(':')[1]);
				if ( bItem && R == "Gold" ) {
					A = AdjustGoldCost(A);
				}
				// The first resource short of its amount fails the whole check; unless Silent, one
				// dialog is shown before returning.
				if ( GetResource(R) < A ) {
					if ( !Silent ) {
						ViewManager.Manager.ShowDialog ( "You don't have enough gold.", "Insufficent Resources");
					}
					return false;
				}
			}
			
			return true;
		}
		
		public static void UseResources( string Cost, bool bItem=false ) {
			// Amounts are subtracted without any balance check, so a balance can go below zero;
			// calling CheckResources first with the same bItem keeps the discounted gold amount
			// equal in both.
			if ( Cost == String.Empty ) return;
			string[] Costs = Cost.Split(',');
			foreach ( string C in Costs ) {
				string R = C.Split(':')[0];
				int A = Convert.ToInt32(C.Split(':')[1]);
				if ( bItem && R == "Gold" ) {
					A = AdjustGoldCost(A);
				}
				Debug.Log ( "Using " + A + " " + R );
				AddResource ( R, -A );
			}
		}
		
		public static Dictionary<string, long> BuildingEndTimes {
			// Loaded from the "BCTimes" preference on first access; later reads share the same
			// dictionary.
			get {
				if ( _BuildingEndTimes == null ) {
					LoadBuildingEndTimes();
				}
				return _BuildingEndTimes;
			}
		}
				
		public static void LoadBuildingEndTimes() {
			// Stored as "ID=ticks" pairs joined by commas; empty pieces are skipped, so an empty
			// preference gives an empty map. A repeated ID would make Add throw.
			string Saved = GetPrefString("BCTimes", String.Empty);
			
			_BuildingEndTimes = new Dictionary<string,long>();
			foreach ( string B in Saved.Split(',')) {
				if ( !String.IsNullOrEmpty ( B ) ) {
					_BuildingEndTimes.Add ( B.Split('=')[0], Convert.ToInt64(B.Split('=')[1]));
				}
			}
		}
		
		public static void SaveBuildingEndTimes() {
			var sb = new StringBuilder();
			foreach ( string ID in BuildingEndTimes.Keys ) {
				if ( sb.Length > 0 ) sb.Append (',');
				sb.Append( ID );
				sb.Append ( "=" );
				sb.Append ( BuildingEndTimes[ID].ToString() );
			}
			Debug.Log ("Saving " + sb.ToString() );
			SetPrefString("BCTimes", sb.ToString());
		}
		
		public static bool BuildingBeingBuilt( string ID ) {
			return BuildingEndTimes.ContainsKey ( ID );
		}
		
		public static long BuildBuiltSecondsRemaining( string ID ) {
			// Throws KeyNotFoundException when the building has no end time, so check
			// BuildingBeingBuilt first; the result turns negative once the end has passed, and the
			// cast drops any fractional second.
			DateTime end = new DateTime(BuildingEndTimes[ID]);
			return (long)(end - DateTime.Now).TotalSeconds;
		}
		
		public static DateTime GetBuildingConstructionEnd( string ID ) {
			if (!BuildingEndTimes.ContainsKey(ID)) {
				// MinValue signals that no construction is recorded for this ID.
				return DateTime.MinValue;			
			}
			return new DateTime ( BuildingEndTimes[ID] );
		}
		
		public static void SetBuildingConstructionEnd( string ID, DateTime End ) {
			if ( BuildingEndTimes.ContainsKey(ID ) ) {
				BuildingEndTimes[ID] = End.Ticks;
			} else {
				BuildingEndTimes.Add ( ID, End.Ticks );
			}
			// Every change is saved at once, so the stored string matches the dictionary after
			// this call.
			Rules.SaveBuildingEndTimes();
		}
		
		public static void FinishBuildingConstruction( string ID, bool bSound = true ) {
			TownController.DelayQuestComplete = 3f;
			TownController.Instance.Map.BuildingsByID[ID].pPhysics.Skeleton.Bones[0].BoneObject.GetComponent<exSprite>().color
				= new Color(1f,1f,1f,1);
			TownController.Instance.Map.BuildingsByID[ID].FireEvent("FirstPlacement");
			string Name = TownController.Instance.Map.BuildingsByID[ID].Blueprint;
			// Counts completed buildings per blueprint under "Count_<Blueprint>"; TownSize sums
			// these.
			Rules.SetPrefInt ( "Count_" + Name, Rules.GetPrefInt("Count_" + Name, 0 ) + 1);
			// Completing one building unlocks the next tier through "U_" prefs: Cottage opens
			// Farm, Farm opens five more, Trader opens Tower and Mansion.
			if ( Name == "Cottage") {
				Rules.SetPrefInt ( "U_Farm", 1 );
			}
			if ( Name == "Farm") {
				Rules.SetPrefInt ( "U_Woodmill", 1 );
				Rules.SetPrefInt ( "U_Forge", 1 );
				Rules.SetPrefInt ( "U_Inn", 1 );
				Rules.SetPrefInt ( "U_Trader", 1 );
				Rules.SetPrefInt ( "U_Field", 1 );
			}
			if ( Name == "Trader") {
				Rules.SetPrefInt ( "U_Tower", 1 );
				Rules.SetPrefInt ( "U_Mansion", 1 );
			}
			if ( Name == "Inn")	ClassManager.UnlockClass ( "Thief" );
			if ( Name == "Forge" ) ClassManager.UnlockClass ( "Warrior");
			if ( Name == "Woodmill") ClassManager.UnlockClass ( "Archer" );
			if ( Name == "Mansion") ClassManager.UnlockClass ( "Vampire" );
			if ( Name == "Tower") ClassManager.UnlockClass ( "Wizard" );
			// Once the end time is removed and saved, BuildingBeingBuilt reports false for this
			// building.
			BuildingEndTimes.Remove(ID);
			SaveBuildingEndTimes();
			if ( bSound ) {
				SoundManager.PlaySound ( "victory1" );
				// The celebration fires 40 projectiles from the building position offset by −300
				// on z, each with a random angle of 45 to 135 and speed of 700 to 1000.
				for ( int i=0; i < 40; i++ ) {
					ParticleManager.AddProjectile ( "blockhead_animation,spells_fireball_fireball_top", 
					                               TownController.Instance.Map.BuildingsByID[ID].WorldPosition + new Vector3 (0,0,-300),
					                               Rules.Random(45,135), // Angle
					                               Rules.Random(700,1000), // Speed
					                               new Vector3(0,-1800,0), // Gravity
					                               1f, // From z
					                               0f, // To z
					                               1f / 1.0f // Time
					                               );
				}
			}
		}
		
		public static bool IsMobile() {
			return true;
		}
		
		public static void SetHandedness( string Value ) {
			SetPrefString ( "Handedness", Value );
			_Handedness = Value;
		}
		
		public static string GetHandedness() {
			// Read from prefs once and then cached; SetHandedness updates both, and "Right" is the
			// default.
			if ( _Handedness == null ) {
				_Handedness = GetPrefString("Handedness", "Right");
			}
			return _Handedness;
		}
		
		public static bool IsSmallFormFactor() {
			return ! IsLargeFormFactor();
		}
		
		// Returns an approximate DPI measurement. If Unity reports 0 (which it sometimes does)
		// then this will use a reasonable value instead.
		private static float GetDPI() {
			// Screen.dpi can report 0, so 160 is used instead and the result is never 0.
			return Screen.dpi!=0 ? Screen.dpi : 160f;
		}
		
		public static bool IsLargeFormFactor() {
			
			// Force small form..
			if ( GetPrefInt("FormFactor", 0) == 1 ) {
				return false;
			}

			// Force large form.
			if ( GetPrefInt("FormFactor", 0) == 2 ) {
				return true;
			}

			// Measured once per run as the diagonal in inches, sqrt((width/dpi)² + (height/dpi)²).
			// A 2048×1536 screen at 264 dpi gives about 7.76 by 5.82 inches, a 9.7-inch diagonal,
			// so it counts as large; 1080×1920 at 440 dpi gives about 5.0 and counts as small.
			if ( size == 0 ) {
				if ( GetDPI() == 0) {
					size = float.PositiveInfinity;
				} else {
					var x = Screen.width/GetDPI();
					var y = Screen.height/GetDPI();
		
					size = x * x + y * y;
					size = (float)Math.Sqrt(size);
				}
			}
			// The 7.5-inch threshold is inclusive.
			if ( size >= 7.5f ) {
				return true;
			}
			return false;
		}
		
		public static string GetHealthImage( int HealthType ) {
			// HealthType 1 and 3 use the same half image for full and half health; any other value
			// uses the heart pair.
			if ( HealthType == 1 ) {
				return "AdventureUIAtlas1,CircleHalf";
			}
			if ( HealthType == 3 ) {
				return "AdventureUIAtlas1,HalfSquare";
			}
			return "AdventureUIAtlas1,Heart";
		}
		
		public static string GetHalfHealthImage( int HealthType ) {
			if ( HealthType == 1 ) {
				return "AdventureUIAtlas1,CircleHalf";
			}
			if ( HealthType == 3 ) {
				return "AdventureUIAtlas1,HalfSquare";
			}
			return "AdventureUIAtlas1,HeartHalf";
		}

		public static string GetOppositeDirection( string Direction ) {
			// Only the four cardinal letters have opposites; diagonals and anything else give ".".
			if ( Direction == "N" ) {
				return "S";
			}
			if ( Direction == "S" ) {
				return "N";
			}
			if ( Direction == "W" ) {
				return "E";
			}
			if ( Direction == "E" ) {
				return "W";
			}
			return ".";
		}
		
		public static void ClearPrefs() {
			// The cache is emptied first so later GetPrefInt calls read the wiped PlayerPrefs
			// instead of old values; then the starting gear for all six classes is granted and the
			// Cottage is unlocked.
			PrefInts.Clear();
			PlayerPrefs.DeleteAll();
			AddItem ( "Pitchfork" );
			AddItem ( "FarmerArmor1" );
			AddItem ( "Sword1" );
			AddItem ( "WarriorArmor1" );
			AddItem ( "Staff1" );
			AddItem ( "WizardArmor1" );
			AddItem ( "Dagger1" );
			AddItem ( "ThiefArmor1" );
			AddItem ( "Bow1" );
			AddItem ( "ArcherArmor1" );
			AddItem ( "Fangs1" );
			AddItem ( "VampireArmor1" );
			// These direct PlayerPrefs writes are seen by GetPrefInt because PrefInts was just
			// cleared.
			PlayerPrefs.SetInt ( "U_Cottage", 1 );
			PlayerPrefs.SetInt ( "Game1", 1 );
		}

		public static int GetResource( string ID, int Default ) {
			// Unlike the one-argument overload, this one does not cache a value read from
			// PlayerPrefs, so a later call can still pass a different default.
			if ( ResourceCache.ContainsKey ( ID ) ) {
				return ResourceCache [ ID ];
			}
			return PlayerPrefs.GetInt ( ID, Default );
		}
		
		public static int GetResource( string ID ) {
			if ( ResourceCache.ContainsKey ( ID ) ) {
				return ResourceCache [ ID ];
			}
			// A missing resource reads as 0, and that 0 is cached.
			int Ret = PlayerPrefs.GetInt ( ID, 0 );
			ResourceCache.Add ( ID, Ret );
			return Ret;
		}
		
		public static void SetResource( string ID, int Amount ) {
			// Writes PlayerPrefs and the cache together so both agree.
			PlayerPrefs.SetInt ( ID, Amount );
			if ( !ResourceCache.ContainsKey ( ID ) ) {
				ResourceCache.Add ( ID, Amount );
			}
			ResourceCache [ ID ] = Amount;
		}
		
		public static void AddResource( string ID, int Amount ) {
			// Read-modify-write through the cache; a negative Amount subtracts.
			SetResource ( ID, GetResource (ID) + Amount );
		}
		
		public static bool HasPref( string ID ) {
			return PlayerPrefs.HasKey ( ID );
		}
		
		public static string GetPrefString( string ID, string Default ) {
			return PlayerPrefs.GetString ( ID, Default );
		}
		
		public static string GetPrefString( string ID ) {
			return PlayerPrefs.GetString ( ID );
		}
		
		public static void FlushPrefs() {
			PlayerPrefs.Save();
		}
		
		public static void SetPrefString( string ID, string Value) {
			PlayerPrefs.SetString ( ID, Value );
		}
		
		public static void SetPrefInt( string ID, int Value ) {
			// Writes go to the cache and PlayerPrefs together; saving to disk is left to
			// FlushPrefs.
			if ( !PrefInts.ContainsKey ( ID ) ) {
				PrefInts.Add ( ID, Value );
			}
			PrefInts [ ID ] = Value;
			PlayerPrefs.SetInt ( ID, Value );
		}
		
		public static int GetPrefInt( string ID, int Default ) {
			// A missing key caches Default, so a later call with another default for the same key
			// still returns the first one.
			if ( !PrefInts.ContainsKey ( ID ) ) {
				int Ret = PlayerPrefs.GetInt ( ID, Default );
				PrefInts.Add ( ID, Ret );
			}
			return PrefInts [ID];
		}
		
		public static int GetPrefInt( string ID ) {
			return GetPrefInt ( ID, 0 );
		}
		
		public static int MixRandom( int Low, int High ) {
			// Bounds may come in either order and both are inclusive: MixRandom(6, 2) returns 2 to
			// 6.
			if ( High < Low ) return Rand.Next ( High, Low + 1 );
			return Rand.Next ( Low, High + 1 );
		}
		
		public static int Random( int Low, int High ) {
			// Equal bounds return without drawing a number. Bounds are inclusive, and Low above
			// High makes Random.Next throw.
			if ( Low == High ) return Low;
			return Rand.Next ( Low, High + 1 );
		}
		
		public static int Roll ( int Low, int High ) {
			// Unlike Random, this always draws, even when the bounds are equal.
			return Rand.Next ( Low, High + 1 );
		}
		
		public static string GetDifficulty() {
			return GetPrefString ( "Difficulty", "Hard" );
		}
		
		public static int GetScoreModifier( int Score ) {
			if ( Score >= 16 )	{
				// Both branches compute floor((Score − 16) / 2): 16 gives 0, 19 gives 1, 13 gives
				// floor(−1.5) = −2.
				return (int)System.Math.Floor ( (Score - 16) / 2.0d);
			}
			
			return (int)System.Math.Floor ((Score-16)/2.0d);
		}
		
		public static int Roll( string Dice ) {
			int Negative = 1;
			if ( Dice.Length == 0 ) return 0;
			// A leading '-' negates the whole result, so "-1d4+1" gives −(roll + 1).
			if ( Dice[0] == '-' ) {
				Negative = -1;
				Dice = Dice.Substring (1);
			}
			// Without a 'd' the text is a fixed number ("5" gives 5) or an inclusive range ("2-6"
			// gives Random(2, 6)).
			if ( !Dice.Contains ( "d" ) ) {
				if ( Dice.Contains ("-") ) {
					String[] Split = Dice.Split ( '-' );
					return Random ( Convert.ToInt32 ( Split[0]), Convert.ToInt32 ( Split[1]) ) * Negative;
				} else {
					return Convert.ToInt32 ( Dice ) * Negative;				
				}
			} else {
				// "3d6+2" splits into 3 dice of 6 sides plus 2; "1d10-2" gives 1 to 10 minus 2, so
				// −1 to 8.
				String[] split = Dice.Split(new char[]{'d'});
				int sides = 0;
				int mod = 0;
				if ( split[1].Contains("+") ) {
					String[] split2 = split[1].Split('+');
					sides = Convert.ToInt32 ( split2[0] );
					mod = Convert.ToInt32 ( split2[1] );
				} else if ( split[1].Contains("-") ) {
					String[] split2 = split[1].Split('-');
					sides = Convert.ToInt32 ( split2[0] );
					mod = -Convert.ToInt32 ( split2[1] );					
				} else {
					sides = Convert.ToInt32 ( split[1] );
				}
				
				int ret = 0;
				// Each die adds 1 to sides; the modifier is added once to the sum, not per die.
				for ( int i = 0; i < Convert.ToInt32 ( split[0] ); i++ ) {
					ret += Rules.Random ( 1, sides );
				}
				return Negative * (ret + mod);			
			}
		}
		
		public static int RollDamagePenetrations( int TargetInclusive, int StrengthModifier,
		                                         int MaxStrengthModifier ) {
			// Counts rounds: each round rolls three 1d10-2 dice (−1 to 8), a die showing 8 rolls
			// again and adds on, and each die gets the capped strength bonus. A die succeeds above
			// TargetInclusive. A round with any success adds 1, and another round follows only
			// when all three succeed, with the bonus 2 lower.
			int Ret = 0;
			int Successes = 3;
			while ( Successes == 3 ) {
				Successes = 0;
				for (int i = 0; i < 3; i++ ) {
					int Dice = Rules.Roll ( "1d10-2" );
					int TrueDice = 0;
					while ( Dice == 8 ) {
						TrueDice += 8;
						Dice = Rules.Roll ( "1d10-2" );
					}
					TrueDice += Dice;
					// Min caps the bonus at MaxStrengthModifier, so the per-round drop shows only
					// once StrengthModifier falls under the cap: StrengthModifier 5 with cap 3
					// gives bonuses 3, 3, 1.
					int F = TrueDice + Math.Min ( StrengthModifier, MaxStrengthModifier );
					if ( F > TargetInclusive ) {
						Successes++;
					}
				}
				// With target 5, StrengthModifier 2 and cap 3: dice 4, 6, 7 give 6, 8, 9, three
				// successes, so Ret is 1 and a round follows at bonus 0; dice 4, 8 then 2, and 1
				// give 4, 10, 1, one success, so Ret becomes 2 and the loop ends.
				if ( Successes >= 1 ) Ret++;
				StrengthModifier -= 2;
			}
			return Ret;
			
		}

		/// <summary>
		/// Items are stored as '~'-prefixed names in one string. The whole name is matched, so
		/// "Sword1" does not match "~Sword10".
		/// </summary>
		public static bool HasItem( string Item ) {
			// The trailing "~" lets the last stored item match too: "~Pitchfork~Sword1" is
			// searched as "~Pitchfork~Sword1~".
			return ( PlayerPrefs.GetString ( "ItemInventory" ) + "~" ).Contains ( "~" + Item + "~" );
		}
		
		public static int GetConsumableCount( string Item ) {
			// Items never added count as 0.
			if ( ConsumableInventory.ContainsKey ( Item ) ) {
				return ConsumableInventory [ Item ];
			}
			return 0;
		}
		
		// The stuff of Achivements!
		
		public static List<string> UnlockedVillagers {
			get {
		 		// Parsed from a comma list on first access, dropping empty pieces; names must not
		 		// contain commas, since SaveUnlockedVillagers joins with them.
		 		if ( _UnlockedVillagers == null ) {
					_UnlockedVillagers = new List<string>();
					string Saved = GetPrefString("UnlockedVillagers", String.Empty);
				
					foreach ( string B in Saved.Split(',')) {
						if ( !String.IsNullOrEmpty ( B ) ) {
							_UnlockedVillagers.Add ( B );
						}
					}
				}
				
				return _UnlockedVillagers;
			}
		}
		
		public static void SaveUnlockedVillagers() {
			var sb = new StringBuilder();
			int i = 0;
			// Rewrites the whole list as one preference string; it does not flush to disk.
			foreach ( string ID in UnlockedVillagers ) {
				if ( i != 0 ) sb.Append(",");
				sb.Append ( ID );
				i++;
			}
			Rules.SetPrefString ( "UnlockedVillagers", sb.ToString() );
		}
		
		public static void UnlockVillager( string Villager ) {
			Debug.Log ( "Unlocking Villager: " + Villager );
			// A villager already unlocked is ignored and causes no save.
			if ( !UnlockedVillagers.Contains ( Villager ) ) {
				UnlockedVillagers.Add ( Villager );
				SaveUnlockedVillagers();
			}
		}
		
		public static List<String> UnlockedItems {
			get {
		 		// Same lazy parsing as UnlockedVillagers, from the "UnlockedItems" preference.
		 		if ( _UnlockedItems == null ) {
					_UnlockedItems = new List<string>();
					string Saved = GetPrefString("UnlockedItems", String.Empty);
				
					foreach ( string B in Saved.Split(',')) {
						if ( !String.IsNullOrEmpty ( B ) ) {
							_UnlockedItems.Add ( B );
						}
					}
				}
				
				return _UnlockedItems;
			}
		}
		
		public static void SaveUnlockedItems() {
			var sb = new StringBuilder();
			int i = 0;
			foreach ( string ID in UnlockedItems ) {
				if ( i != 0 ) sb.Append(",");
				sb.Append ( ID );
				i++;
			}
			Rules.SetPrefString ( "UnlockedItems", sb.ToString() );
		}
		
		public static void UnlockItem( string Item ) {
			Debug.Log ("Unlocking item: " + Item );
			// An item already unlocked is ignored and causes no save.
			if ( !UnlockedItems.Contains ( Item ) ) {
				UnlockedItems.Add ( Item );
				SaveUnlockedItems();
			}
		}
		
		public static Dictionary<String, int> ConsumableInventory {
			get {
		 		// Entries are "Item:count" pairs joined by commas, as in "Potion:3,Bomb:1"; a
		 		// repeated item name in the stored string would make Add throw.
		 		if ( _ConsumableInventory == null ) {
					_ConsumableInventory = new Dictionary<string, int>();
					string Saved = GetPrefString("ConsumableInventory", String.Empty);
				
					foreach ( string B in Saved.Split(',')) {
						if ( !String.IsNullOrEmpty ( B ) ) {
							string[] Data = B.Split(':');
							_ConsumableInventory.Add ( Data[0], Convert.ToInt32 ( Data[1] ) );
						}
					}
				}
				
				return _ConsumableInventory;
			}
		}
		
		public static void SaveConsumables() {
			var sb = new StringBuilder();
			// Items with a count of 0 stay in the map and are saved like any other.
			foreach ( string ID in ConsumableInventory.Keys ) {
				if ( sb.Length != 0 ) sb.Append(",");
				sb.Append ( ID + ":" + ConsumableInventory[ID].ToString() );
			}
			Rules.SetPrefString ( "ConsumableInventory", sb.ToString() );
		}
		
		public static void AddConsumable( string Item, int Count ) {
			// New items start at 0 before Count is added; a negative Count lowers the total with
			// no floor at 0, and every call rewrites the whole preference.
			if ( !ConsumableInventory.ContainsKey ( Item ) ) {
				ConsumableInventory.Add ( Item, 0 );
			}
			ConsumableInventory [ Item ] += Count;
			SaveConsumables();
		}
		
		public static void AddItem( string Item ) {
			// Appends "~Item" only when absent, keeping the string a '~'-prefixed list, and
			// flushes PlayerPrefs to disk on every call.
			if ( !HasItem ( Item ) ) {
				PlayerPrefs.SetString ( "ItemInventory", PlayerPrefs.GetString ( "ItemInventory" ) + "~" + Item );
			}
			PlayerPrefs.Save();
		}
		
		public static int TownSize {
			get {
				// Sums the completion counts of eight blueprints written by
				// FinishBuildingConstruction; Field completions are not part of the total.
				int Ret = 0;
				Ret = Ret + Rules.GetPrefInt ( "Count_Farm", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Inn", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Trader", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Woodmill", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Tower", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Forge", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Mansion", 0 );
				Ret = Ret + Rules.GetPrefInt ( "Count_Cottage" );
				return Ret;
			}
		}
		
		public static List<string> GetItemsOfType( string TypeFilter, string ClassFilter ) {
			List<string> Ret = new List<string>();
			string Saved = PlayerPrefs.GetString ( "ItemInventory" );
			// The stored string starts with '~', so splitting yields an empty first piece; only
			// pieces that name a known blueprint go further.
			foreach ( string ItemID in Saved.Split('~') ) {
				if ( ItemID != null && QualeVel.ActorFactory.Factory.Blueprints.ContainsKey ( ItemID ) ) {
					QualeVel.ActorBlueprint Item = QualeVel.ActorFactory.Factory.Blueprints [ ItemID ];
					// An item fits the class when it has no Class tag, its tag is "*", or the tag
					// contains ClassFilter as a substring.
					if ( Item.HasTag ( "Class" ) == false 
					    || Item.GetTag ( "Class", String.Empty) == "*"
					    || Item.GetTag("Class",String.Empty).Contains ( ClassFilter ) ) {
						if ( TypeFilter == "Weapon" && Item.HasTag ( "IsWeapon" ) ) {
							Ret.Add ( Item.Name );
						}
						// Consumables appear only while their count is above 0. A TypeFilter other
						// than the four names returns an empty list, and Item.Name is added rather
						// than the inventory ID.
						if ( TypeFilter == "Consumable" && Item.HasTag ( "IsConsumable" ) && GetConsumableCount ( Item.Name ) > 0 ) {
							Ret.Add ( Item.Name );
						}
						if ( TypeFilter == "Armor" && Item.HasTag ( "IsArmor" ) ) {
							Ret.Add ( Item.Name );
						}
						if ( TypeFilter == "Accessory" && Item.HasTag ( "IsAccessory" ) ) {
							Ret.Add ( Item.Name );
						}
					}
				}
			}
			return Ret;
		}
		
		/// <summary>
		/// One resource node; SaveResourceNodes stores Primary as Y or N and SpawnTime as ticks.
		/// </summary>
		public class ResourceNodeEntry {
			public bool Primary;
			public String ID;
			public DateTime SpawnTime;
			public String Type;
			
			public override string ToString ( ) {
				return Type + " " + ID + " " + Primary + " " + SpawnTime;
			}
		}
		
		// Roll X dice, each dice has Y sides. Find the number of successes, where each dice that rolls at least Z is a success.
		// This function should expand and extract "7d12+3" to ( 7, 12, 3 ).
		public static int RollPenetratingSuccesses( string Dice, int TargetInclusive, int AdditionalBonus ) {
				// JSYK: The -x or +x modifier applies after the explosive effect for each dice.
				//       So doing "1d10-1" could result in 0, doing "1d2-1" could result in 1 or 0.
				
			string[] Split;
			int FinalResult = 0;
			int Sides = 0;
			int Modifier = 0;
			// "2d8-1" gives 2 dice, 8 sides and modifier −1.
			if ( Dice.Contains ( "d" ) ) {
				Split = Dice.Split ( 'd' );
				if ( Split[1].Contains ( "+" ) ) {
					string[] subsplit = Split [1].Split ( '+' );
					Sides = Convert.ToInt32 ( subsplit[0] );
					Modifier = Convert.ToInt32 ( subsplit[1] );
				} else if ( Split [ 1 ].Contains ( "-" ) ) {
					string[] subsplit = Split [ 1 ].Split ( '-' );
					Sides = Convert.ToInt32 ( subsplit [ 0 ] );
					Modifier = -Convert.ToInt32 ( subsplit [ 1 ] );
				} else {
					Sides = Convert.ToInt32 ( Split [ 1 ] );
				}
			} else {
				// Without a 'd' the leading number is a flat value, not a die count: "5+2" with
				// AdditionalBonus 0 returns 1 only when 5 + 2 exceeds TargetInclusive, else 0.
				Split = new string[2];
				Split [ 0 ] = Dice;
				Split [ 1 ] = "1";
				if ( Split [ 0 ].Contains ( "+" ) ) {
					string[] subsplit = Split [ 0 ].Split ( '+' );
					Split [ 0 ] = subsplit [ 0 ];
					Sides = Convert.ToInt32 ( Split [ 1 ] );
					Modifier = Convert.ToInt32 ( subsplit [ 1 ] );
				} else if ( Split [ 0 ].Contains ( "-" ) ) {
					string[] subsplit = Split [ 0 ].Split ( '-' );
					Split [ 0 ] = subsplit [ 0 ];
					Sides = Convert.ToInt32 ( Split [ 1 ] );
					Modifier = -Convert.ToInt32 ( subsplit [ 1 ] );
				} else {
					Sides = Convert.ToInt32 ( Split [ 1 ] );
				}

				if ( Convert.ToInt32 ( Split [ 0 ] ) + Modifier + AdditionalBonus > TargetInclusive ) return 1;
				return 0;
			}
			
			// Each die rolls 1 to Sides; a top roll while still short of the target rolls again,
			// adding that roll minus 1. With "1d6+1" and target 9, a 6 is short (7 < 9), a 4
			// follows for a total of 9, and 9 + 1 ≥ 9 counts one success.
			for ( int i = 0; i < Convert.ToInt32 ( Split [ 0 ] ); i++ ) {
				int Total = 0;
				int Rolled = 0;
				bool bFirst = true;
				do {
					Rolled = Rand.Next ( 1, Sides + 1 ); 
					Total += Rolled;
					if ( ! bFirst ) Total -= 1;
					if ( bFirst ) bFirst = false;
				}
				while ( Rolled == Sides && ( Total + Modifier + AdditionalBonus < TargetInclusive ) );
				
				// A die succeeds when its total plus modifier and bonus reaches TargetInclusive;
				// the return value is the number of such dice.
				if ( Total + Modifier + AdditionalBonus >= TargetInclusive ) FinalResult++;
			}
			return FinalResult;
		}

}
