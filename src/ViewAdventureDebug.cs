/*
 * Shows a debug menu over a dark background, with buttons to toggle the console, regenerate the
 * level, flee, return to the dungeon view and cycle the compass layout. ViewLayout refreshes the
 * compass button's label from the stored preference, and OnEnabled enables or disables Flee
 * depending on the current dungeon. OnCommand matches command names without their "Command-"
 * prefix.
 */
using UnityEngine;

namespace QualeVel
{
    class ViewAdventureDebug : View
    {
        public Actor Building;

        public override void CreateControls()
        {
            AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));

            // The main buttons stack 105 apart down the middle (210, 105, 0, -105), and the
            // compass button sits 350 to the left.
            AddControl("Console", new ViewGenericButton("Console", 400, 100, ViewControlAnchor.MidCenter, new Vector3(0, 210, 0), "Command-Debug"));
            AddControl("Regenerate Level", new ViewGenericButton(
				"Regenerate Level", 400, 100, ViewControlAnchor.MidCenter, 
				new Vector3(0, 105, 0), "Command-Restart"));
            AddControl("Flee", new ViewGenericButton("Flee", 400, 100, ViewControlAnchor.MidCenter, new Vector3(0, 0, 0), "Command-Flee"));
            AddControl("Close", new ViewGenericButton("Return to Game", 400, 100, ViewControlAnchor.MidCenter, new Vector3(0, -105, 0), "Command-Back"));
            // ViewLayout finds the compass-size button by the ID "Class Unlock", so that ID and
            // its uses must change together.
            AddControl("Class Unlock", new ViewGenericButton("Compass: Small", 300, 100, ViewControlAnchor.MidCenter, new Vector3(-350, 0, 0), "Command-CompassSize"));
        }

        public override void ViewLayout(bool bResized)
        {
            // The label is picked from the stored compass size, which reads as 0 when unset; a
            // value outside 0 to 5 leaves the previous text.
            if (Rules.GetPrefInt("CompassSize", 0) == 0)
            {
                (this["Class Unlock"] as ViewGenericButton).Text = "Compass: Medium";
            }
            if (Rules.GetPrefInt("CompassSize", 0) == 1)
            {
                (this["Class Unlock"] as ViewGenericButton).Text = "Compass: Large";
            }
            if (Rules.GetPrefInt("CompassSize", 0) == 2)
            {
                (this["Class Unlock"] as ViewGenericButton).Text = "Compass: Small";
            }
            if (Rules.GetPrefInt("CompassSize", 0) == 3)
            {
                (this["Class Unlock"] as ViewGenericButton).Text = "Compass: PC Layout";
            }
            if (Rules.GetPrefInt("CompassSize", 0) == 4)
            {
                (this["Class Unlock"] as ViewGenericButton).Text = "Compass: No UI";
            }
            if (Rules.GetPrefInt("CompassSize", 0) == 5)
            {
                (this["Class Unlock"] as ViewGenericButton).Text = "Compass: Swipe";
            }

            base.ViewLayout(bResized);
        }

        public override void OnEnabled()
        {
            // Flee is disabled in the dungeon named "Tutorial1" and enabled again elsewhere each
            // time this view is enabled.
            if (AdventureController.CurrentDungeon == "Tutorial1")
            {
                (this["Flee"] as ViewGenericButton).Disable();
            }
            else
            {
                (this["Flee"] as ViewGenericButton).Enable();
            }
        }

        public override bool OnCommand(string Command)
        {
            if (Command == "CompassSize")
            {
                // Steps the stored compass size through 0 to 4 and back, so 4 becomes 0. It then
                // saves the value and pushes it to ViewDungeon. Next it rebuilds the dungeon view
                // so its controls match, lays this view out again and redraws the player's hearts.
                int Compass = Rules.GetPrefInt("CompassSize", 0);
                Compass++;
                if (Compass > 4)
                {
                    Compass = 0;
                }

                Rules.SetPrefInt("CompassSize", Compass);

                ViewDungeon.CompassSize = Compass;
                ViewManager.Manager["Dungeon"].Recreate();

                InternalLayout(false);

                AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>().UpdateHearts();
                return true;
            }
            if (Command == "Quit")
            {
                SteamManager.Quit();
                return true;
            }
            if (Command == "Debug")
            {
                DebugConsole.IsOpen = !DebugConsole.IsOpen;
                return true;
            }
            if (Command == "Restart")
            {
                // Regenerating closes the controller into "Adventure", the same call the results
                // screen uses to retry.
                AdventureController.Controller.Close("Adventure");
                return true;
            }
            if (Command == "Back")
            {
                Manager.SetView("Dungeon");
                return true;
            }
            // Unmatched commands return false.
            return false;
        }
    }
}
