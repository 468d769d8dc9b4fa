/*
 * Holds the per-job callbacks that JobController finds by reflection, using the job's Handler
 * string followed by Start, Stop, Complete or IsAvailable, so a callback runs only if its method
 * name matches that joined name exactly. StartJob calls IsAvailable first, when one exists, and
 * then Start; a true result from Start lets the timed job be recorded. StopJob calls Stop with no
 * arguments and then refunds the job's Cost. CompleteJob passes the building ID to Complete and
 * ignores its return value. Complete methods grant resources, raise building or class levels, set
 * unlock flags in prefs, or show dialogs and effects at the building.
 */
using UnityEngine;

using QualeVel.Particles;

namespace QualeVel
{
	public class JobHandlers
	{
        #region Cottage
        /// <summary>
        /// Takes one parameter, so StartJob passes the building ID; a false result stops the start
        /// and shows the can't-be-started dialog.
        /// </summary>
        public static bool CottageSoup_IsAvailable(string BuildingID)
        {
            return !JobController.IsJobRunning("Cottage:1", BuildingID);
        }

        /// <summary>
        /// Returning true lets StartJob record the job and charge its Cost; apart from that it only
        /// logs a warning.
        /// </summary>
        public static bool CottageSoup_Start()
        {
            Debug.LogWarning("Cottage start called!");
            return true;
        }

        public static bool CottageSoup_Complete(string BuildingID)
        {
            return true;
        }
        #endregion

        #region Farm

        #region Grass
        /// <summary>
        /// Raises the Farm building's level through BuildingManager; the BuildingID argument is not
        /// used.
        /// </summary>
        public static bool UpgradeFarm_Complete(string BuildingID)
        {
            BuildingManager.LevelUpBuilding("Farm");
            return true;
        }
        #endregion

        #region Farmer
        /// <summary>
        /// Each class upgrade below raises one named class by a level, whatever building the job
        /// ran at.
        /// </summary>
        public static bool UpgradeFarmer_Complete(string BuildingID)
        {
            ClassManager.LevelUpClass("Farmer");
            return true;
        }
        #endregion


        #region Warrior
        public static bool UpgradeWarrior_Complete(string BuildingID)
        {
            ClassManager.LevelUpClass("Warrior");
            return true;
        }
        #endregion

        #region Archer
        public static bool UpgradeArcher_Complete(string BuildingID)
        {
            ClassManager.LevelUpClass("Archer");
            return true;
        }
        #endregion

        #region Thief
        public static bool UpgradeThief_Complete(string BuildingID)
        {
            ClassManager.LevelUpClass("Thief");
            return true;
        }
        #endregion

        #region Wizard
        public static bool UpgradeWizard_Complete(string BuildingID)
        {
            ClassManager.LevelUpClass("Wizard");
            return true;
        }
        #endregion

        #region Vampire
        public static bool UpgradeVampire_Complete(string BuildingID)
        {
            ClassManager.LevelUpClass("Vampire");
            return true;
        }
        #endregion        

        #region Noobs
        /// <summary>
        /// Adds one Lumber and throws a wood icon from the building's world position moved by -300
        /// on z, with values drawn from the 45–135 and 700–1000 ranges and a constant (0, -1800, 0)
        /// vector.
        /// </summary>
        public static bool GatherLog_Complete(string BuildingID)
        {
            Rules.AddResource("Lumber", 1);
            ParticleManager.AddProjectile("TownUIAtlas1,icon_wood", TownController.Instance.FindBuildingByID(BuildingID).WorldPosition + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1, 0, 1);

            return true;
        }

        public static bool GatherOre_Complete(string BuildingID)
        {
            Rules.AddResource("Ore", 1);
            ParticleManager.AddProjectile("TownUIAtlas1,icon_ore", TownController.Instance.FindBuildingByID(BuildingID).WorldPosition + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1, 0, 1);

            return true;
        }

        /// <summary>
        /// Adds 25 Gold and spawns 25 coin projectiles, one per unit; each gets its own random
        /// draws, and the building is looked up again on every pass.
        /// </summary>
        public static bool GatherGold_Complete(string BuildingID)
        {
            Rules.AddResource("Gold", 25);
            for (int i = 0; i < 25; i++)
                ParticleManager.AddProjectile("TownUIAtlas1,icon_coin", TownController.Instance.FindBuildingByID(BuildingID).WorldPosition + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1, 0, 1);

            return true;
        }
        #endregion

        #region Unlockables
        /// <summary>
        /// Grants a fixed 500 Gold; the dialog text and the amount are separate literals, so they
        /// must be changed together.
        /// </summary>
        public static bool FarmHarvest_Complete(string BuildingID)
        {
            ViewManager.Manager.ShowDialog("You collected 500 gold!", "Job Complete");
            Rules.AddResource("Gold", 500);
            return true;
        }

        /// <summary>
        /// Sets the UA_F_Pum pref to 1 as a lasting unlock flag; this is separate from the JobDone_
        /// pref that CompleteJob writes for "once" jobs.
        /// </summary>
        public static bool FarmPumpkin_Complete(string BuildingID)
        {
            Rules.SetPrefInt("UA_F_Pum", 1);
            ViewManager.Manager.ShowDialog("You unlocked Pumpkin Throw!", "Job Complete");
            
            return true;
        }

        public static bool FarmCornucopia_Complete(string BuildingID)
        {
            Rules.SetPrefInt("UA_F_Cor", 1);
            ViewManager.Manager.ShowDialog("You unlocked Cornucopia!", "Job Complete");
            
            return true;
        }

        public static bool FarmOxageddon_Complete(string BuildingID)
        {
            Rules.SetPrefInt("UA_F_Ox", 1);
            ViewManager.Manager.ShowDialog("You unlocked Oxageddon!", "Job Complete");
            
            return true;
        }
        #endregion

        #endregion

        #region Inn


        /// <summary>
        /// Reads Level_Inn with a default of 1, so the first upgrade stores 2. It then refreshes
        /// the overlays of the building found by the name "Inn", not by the passed ID; the other
        /// building upgrades follow the same pattern.
        /// </summary>
        public static bool UpgradeInn_Complete(string BuildingID)
        {
            Rules.SetPrefInt("Level_Inn", Rules.GetPrefInt("Level_Inn", 1) + 1);
            TownController.Instance.FindBuilding("Inn").GetPart<QualeVel.Parts.Building>().UpdateOverlays(true);
            return true;
        }
        #endregion

        #region Forge

        public static bool UpgradeForge_Complete(string BuildingID)
        {
            Rules.SetPrefInt("Level_Forge", Rules.GetPrefInt("Level_Forge", 1) + 1);
            TownController.Instance.FindBuilding("Forge").GetPart<QualeVel.Parts.Building>().UpdateOverlays(true);
            return true;
        }

        /// <summary>
        /// Has no parameter, so StartJob invokes it with no arguments; it needs at least 5 Ore, the
        /// amount Start takes.
        /// </summary>
        public static bool ForgeSmelt_IsAvailable()
        {
            return Rules.GetResource("Ore") >= 5;
        }

        /// <summary>
        /// Takes the 5 Ore up front, on top of anything in the job's Cost, which StartJob charges
        /// after recording the job.
        /// </summary>
        public static bool ForgeSmelt_Start()
        {
            Rules.AddResource("Ore", -5);
            return true;
        }

        /// <summary>
        /// Refunds the 5 Ore taken by Start when the job is stopped early; StopJob returns the Cost
        /// separately.
        /// </summary>
        public static bool ForgeSmelt_Stop()
        {
            Rules.AddResource("Ore", 5);
            return true;
        }

        public static bool ForgeSmelt_Complete(string BuildingID)
        {
            ViewManager.Manager.ShowDialog("You collected 1 Ingot!", "Job Complete");
            Rules.AddResource("Ingot", 1);
            return true;
        }
        #endregion

        #region Trader

        public static bool UpgradeTrader_Complete(string BuildingID)
        {
            Rules.SetPrefInt("Level_Trader", Rules.GetPrefInt("Level_Trader", 1) + 1);
            TownController.Instance.FindBuilding("Trader").GetPart<QualeVel.Parts.Building>().UpdateOverlays(true);
            return true;
        }
        #endregion

        #region Tower

        public static bool UpgradeTower_Complete(string BuildingID)
        {
            Rules.SetPrefInt("Level_Tower", Rules.GetPrefInt("Level_Tower", 1) + 1);
            TownController.Instance.FindBuilding("Tower").GetPart<QualeVel.Parts.Building>().UpdateOverlays(true);
            return true;
        }

        #endregion

        #region Mansion

        public static bool UpgradeMansion_Complete(string BuildingID)
        {
            Rules.SetPrefInt("Level_Mansion", Rules.GetPrefInt("Level_Mansion", 1) + 1);
            TownController.Instance.FindBuilding("Mansion").GetPart<QualeVel.Parts.Building>().UpdateOverlays(true);
            return true;
        }

        #endregion

        #region Woodmill

        public static bool UpgradeWoodmill_Complete(string BuildingID)
        {
            Rules.SetPrefInt("Level_Woodmill", Rules.GetPrefInt("Level_Woodmill", 1) + 1);
            TownController.Instance.FindBuilding("Woodmill").GetPart<QualeVel.Parts.Building>().UpdateOverlays(true);
            return true;
        }

        /// <summary>
        /// Follows the Forge smelt pattern, with 5 Lumber in and one Planks out.
        /// </summary>
        public static bool WoodmillSaw_IsAvailable()
        {
            return Rules.GetResource("Lumber") >= 5;
        }

        public static bool WoodmillSaw_Start()
        {
            Rules.AddResource("Lumber", -5);
            return true;
        }

        public static bool WoodmillSaw_Stop()
        {
            Rules.AddResource("Lumber", 5);
            return true;
        }

        public static bool WoodmillSaw_Complete(string BuildingID)
        {
            ViewManager.Manager.ShowDialog("You collected 1 Plank!", "Job Complete");
            Rules.AddResource("Planks", 1);
            return true;
        }
        #endregion

        #region Tree
        /// <summary>
        /// Clones the first skeleton bone's object before destroying the building, because the
        /// clone is made from it. The copy fades and turns to -90 degrees on z over 2 seconds, and
        /// its Temporary component gets the same 2-second Duration.
        /// </summary>
        public static bool TreeChop_Complete(string BuildingID)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(TownController.Instance.FindBuildingByID(BuildingID).pPhysics.Skeleton.Bones[0].BoneObject);

            SoundManager.PlaySound("treefall");
            LeanTween.alpha(go, 0, 2);
            iTween.RotateTo(go, new Vector3(0, 0, -90), 2);
            go.AddComponent<Temporary>().Duration = 2;
            go.name = "fallingtree";

            TownController.Instance.FindBuildingByID(BuildingID).Destroy();
            Rules.AddResource("Lumber", 1);

            return true;
        }
        #endregion
    }
}
