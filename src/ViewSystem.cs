/*
 * Builds and runs the settings screen. It is a vertically scrolling panel of buttons and labels
 * for master and music volume, blood, difficulty, compass size, form factor, compass position and
 * controller input, with back, flee, quit and key-binding buttons beside them. CreateControls
 * picks one of two arrangements from Rules.IsSmallFormFactor, and AfterEnterView builds a
 * controller navigation grid for the same arrangement from the same child names. Commands reach
 * OnCommand, which stores the choice through Rules or PlayerPrefs and then relayouts so ViewLayout
 * and RadioSelected can recolour each option group from the stored values. The static Mode string
 * decides whether difficulty is locked, whether Flee is enabled, whether the dungeon view is
 * rebuilt on leaving, and where Back returns.
 */
using UnityEngine;

using System;

namespace QualeVel
{
    class ViewSystem : View
    {
        /// <summary>
        /// Not assigned in this class. It is compared against "Dungeon" and "Town" here. Any other
        /// value is passed straight to Manager.SetView by Back, so the default "MainMenu" sends
        /// Back to the view of that name.
        /// </summary>
        public static string Mode = "MainMenu";

        /// <summary>
        /// Set when compass size, compass position, controller input or key bindings change while
        /// Mode is "Dungeon". LeaveView consumes it by rebuilding the Dungeon view once and
        /// clearing it.
        /// </summary>
        public bool bRecreateOnLeave;
        /// <summary>
        /// True only while OnCommand switches to the Bindings view. A LeaveView run during that
        /// switch therefore neither rebuilds the Dungeon view nor clears bRecreateOnLeave.
        /// </summary>
        public bool bSkipRecreate;

        /// <summary>
        /// Counts VolumeUp presses that leave master volume at 100; once it passes 7 the debug
        /// console opens. LeaveView sets it back to 0, so the presses must all fall in one visit.
        /// </summary>
        public int ConsoleCount;

        

        /// <summary>
        /// Adds the fixed controls, then fills the "Settings" panel with one of two layouts. Both
        /// layouts use the same child names, and AfterEnterView, ViewLayout and OnCommand look
        /// these up as strings. A child renamed here must be renamed in all of them.
        /// </summary>
        public override void CreateControls()
        {


            float MenuScale = 1;
            // The phone layout draws the back button and top sidebar at 1.5 times their normal
            // scale.
            if (Rules.IsSmallFormFactor())
            {
                MenuScale = 1.5f;
            }

            // The back button issues "Command-Back", which Update or the view framework hands to
            // OnCommand with the prefix removed.
            AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight",
                            ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-Back", 1f * MenuScale));

            AddControl("TopSide", new ViewImage("TownBaseAtlas1,shop_sidebar_top",
                                                exPlane.Anchor.MidCenter, ViewControlAnchor.TopLeft,
                                                new Vector3(0, 0, 0), false, 1f * MenuScale));

            // The visible world height of an orthographic camera is twice its orthographicSize,
            // and the width follows from the screen aspect ratio. For example, orthographicSize
            // 384 on a 1280x800 screen gives a height of 768 and a width of 768*1280/800 = 1228.8,
            // which becomes the panel width.
            float desiredheight = ViewManager.Manager.Camera.GetComponent<Camera>().orthographicSize * 2;
            float desiredwidth = desiredheight * Screen.width / Screen.height;



            // The panel scrolls vertically only. ScrollMin and ScrollMax bound its scroll offset
            // to 0..340 here, and the phone branch raises the maximum to cover its taller single
            // column.
            AddControl("Settings", new ViewPanel(ViewPanelScrolling.Vertical, ViewControlAnchor.TopLeft));
            (this["Settings"] as ViewPanel).ScrollSnapY = 1f;
            // Anchor, position and offset are reset to the top-left origin so child coordinates
            // below are measured from the panel's top-left corner.
            this["Settings"].Anchor = ViewControlAnchor.TopLeft;
            this["Settings"].Position = new Vector3(0, 0, 0);
            this["Settings"].Offset = new Vector3(0, 0, 0);
            this["Settings"].Width = desiredwidth;
            this["Settings"].Height = 3000;
            (this["Settings"] as ViewPanel).ScrollMin = 0f;
            (this["Settings"] as ViewPanel).ScrollMax = 340f;

            AddControl("Background", new ViewBackground("TownUIAtlas1,BackDarker", 0f, 1f));

            if (Rules.IsSmallFormFactor())
            {
                // Centres the phone column on wide screens by splitting any width beyond 1024
                // evenly to each side. A width of 1228.8 gives 150 + (int)(204.8 / 2) = 252; any
                // width up to 1024 gives 150.
                int bx = 150 + (int)(((Math.Max(1024, desiredwidth) - 1024) / 2));
                // cy is the y of the current section's label and drops by 200 per section. Buttons
                // sit 40 below their label, and value labels sit 85 below it.
                int cy = -10;

                (this["Settings"] as ViewPanel).ScrollMax = 580;
                // Flee, Quit and Edit Controls form a third column at bx + 440, spaced 130 apart,
                // beside the two volume sections.
                this["Settings"].AddChild("Flee", new ViewGenericButton("Flee", 315, 110, ViewControlAnchor.TopLeft,
                           new Vector3(bx + 440, cy - 40, 0), "Command-Flee", string.Empty));

                this["Settings"].AddChild("Quit", new ViewGenericButton("Quit", 315, 110, ViewControlAnchor.TopLeft,
                                  new Vector3(bx + 440, cy - 170, 0), "Command-Quit", string.Empty));

                this["Settings"].AddChild("Keybinds", new ViewGenericButton("Edit Controls", 315, 110, ViewControlAnchor.TopLeft,
                              new Vector3(bx + 440, cy - 300, 0), "Command-Keybinds", string.Empty));

                this["Settings"].AddChild("VLabel", new ViewLabel("Master Volume", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                            new Vector3(bx + 20, cy, 0), 0f));

                // The minus button is at bx, the value label 160 to its right and the plus button
                // at bx + 310. The label starts from the stored GlobalSoundVolume, which is 100 if
                // unset, and OnCommand rewrites its text on each press.
                this["Settings"].AddChild("<", new ViewGenericButton("-", 80, 130, ViewControlAnchor.TopLeft,
                                         new Vector3(bx, cy - 40, 0), "Command-VolumeDown", string.Empty));

                this["Settings"].AddChild("Volume:", new ViewLabel("" + PlayerPrefs.GetInt("GlobalSoundVolume", 100), ViewLabelSize.Medium, ViewControlAnchor.TopLeft,
                                            new Vector3(bx + 160, cy - 85, 0), 0f));

                this["Settings"].AddChild(">", new ViewGenericButton("+", 80, 130, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 310, cy - 40, 0), "Command-VolumeUp", string.Empty));

                // Next section: music volume, laid out exactly like master volume.
                cy -= 200;

                this["Settings"].AddChild("MLabel", new ViewLabel("Music Volume", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                          new Vector3(bx + 20, cy, 0), 0f));

                this["Settings"].AddChild("m<", new ViewGenericButton("-", 80, 130, ViewControlAnchor.TopLeft,
                                         new Vector3(bx, cy - 40, 0), "Command-MusicVolumeDown", string.Empty));

                // Shows the stored GlobalMusicVolume, 100 if unset. The MusicVolume commands
                // replace this text by the child name "Music:".
                this["Settings"].AddChild("Music:", new ViewLabel("" + PlayerPrefs.GetInt("GlobalMusicVolume", 100), ViewLabelSize.Medium, ViewControlAnchor.TopLeft,
                                            new Vector3(bx + 160, cy - 85, 0), 0f));

                this["Settings"].AddChild("m>", new ViewGenericButton("+", 80, 130, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 310, cy - 40, 0), "Command-MusicVolumeUp", string.Empty));

                cy -= 200;

                this["Settings"].AddChild("BLabel", new ViewLabel("Blood", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                            new Vector3(bx, cy, 0), 0f));

                // Blood uses an On/Off pair 250 apart; ViewLayout colours whichever matches the
                // Gore preference.
                this["Settings"].AddChild("BloodOn", new ViewGenericButton("On", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 40, 0), "Command-BloodOn", string.Empty));

                this["Settings"].AddChild("BloodOff", new ViewGenericButton("Off", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 40, 0), "Command-BloodOff", string.Empty));

                cy -= 200;

                this["Settings"].AddChild("DLabel", new ViewLabel("Difficulty", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                            new Vector3(bx, cy, 0), 0f));

                // Difficulty buttons use the ids DEasy, DHard and DSavage. The "Normal" label
                // belongs to DHard, which stores and matches the value "Hard".
                this["Settings"].AddChild("DEasy", new ViewGenericButton("Easy", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 40, 0), "Command-DifficultyE", string.Empty));

                this["Settings"].AddChild("DHard", new ViewGenericButton("Normal", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 40, 0), "Command-DifficultyH", string.Empty));

                this["Settings"].AddChild("DSavage", new ViewGenericButton("Savage", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 500, cy - 40, 0), "Command-DifficultyS", string.Empty));

                cy -= 200;

                this["Settings"].AddChild("CLabel", new ViewLabel("Compass", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                          new Vector3(bx, cy, 0), 0f));

                // Compass sizes fill a row of three buttons plus a second row of two placed 195
                // lower. Each button's command ends in the digit that OnCommand stores.
                this["Settings"].AddChild("C2", new ViewGenericButton("Small", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 40, 0), "Command-Compass2", string.Empty));

                this["Settings"].AddChild("C0", new ViewGenericButton("Medium", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 40, 0), "Command-Compass0", string.Empty));

                this["Settings"].AddChild("C1", new ViewGenericButton("Large", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 500, cy - 40, 0), "Command-Compass1", string.Empty));

                this["Settings"].AddChild("C3", new ViewGenericButton("PC", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 195, 0), "Command-Compass3", string.Empty));

                this["Settings"].AddChild("C5", new ViewGenericButton("Swipe", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 195, 0), "Command-Compass5", string.Empty));

                // This section drops 350 instead of 200 because the second compass row sits at cy
                // - 195.
                cy -= 350;

                this["Settings"].AddChild("FormFactorLabel", new ViewLabel("Form Factor", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                          new Vector3(bx, cy, 0), 0f));

                // "Phone" and "Tablet" rebuild every view when pressed, because the layout choice
                // is read again from Rules in CreateControls.
                this["Settings"].AddChild("FormFactorSmall", new ViewGenericButton("Phone", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 40, 0), "Command-FormFactorSmall", string.Empty));

                this["Settings"].AddChild("FormFactorLarge", new ViewGenericButton("Tablet", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 40, 0), "Command-FormFactorLarge", string.Empty));

                cy -= 200;

                this["Settings"].AddChild("HandednessLabel", new ViewLabel("Compass Position", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                          new Vector3(bx, cy, 0), 0f));
                // Compass position commands end in "Left" or "Right", and OnCommand passes that
                // suffix to Rules.SetHandedness.
                this["Settings"].AddChild("HandednessLeft", new ViewGenericButton("Left", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 40, 0), "Command-HandednessLeft", string.Empty));
                this["Settings"].AddChild("HandednessRight", new ViewGenericButton("Right", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 40, 0), "Command-HandednessRight", string.Empty));

                cy -= 200;

                (this["Settings"] as ViewPanel).ScrollMax += 200;
                this["Settings"].AddChild("ControllerLabel", new ViewLabel("Controller Input", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                          new Vector3(bx, cy, 0), 0f));
                // The controller On/Off pair maps to the DisableController preference, where 0
                // means input is enabled.
                this["Settings"].AddChild("ControllerOn", new ViewGenericButton("On", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx, cy - 40, 0), "Command-ControllerOn", string.Empty));
                this["Settings"].AddChild("ControllerOff", new ViewGenericButton("Off", 225, 120, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 250, cy - 40, 0), "Command-ControllerOff", string.Empty));

                cy -= 200;

                (this["Settings"] as ViewPanel).ScrollMax += 200;

                // The scrollbar tracks the Settings panel and is anchored mid-right, 20 units in
                // from the edge. By this point ScrollMax has reached 580 + 200 + 200 = 980.
                AddControl("PanelScrollbar", new ViewPanelScrollbar(this["Settings"] as ViewPanel, ViewControlAnchor.MidRight,
                     new Vector3(-20, 0, -1), 600));


            }
            else
            {
                // The tablet layout uses fixed coordinates in two columns. Volume, Edit Controls,
                // Quit and Flee sit on the left between roughly x 110 and 360; the option groups
                // sit on the right at x 540, 700 and 860, stacked downward from y -50. The panel
                // keeps the ScrollMax of 340 set above.
                int bx = 50;
                int cy = 50;

                // dy anchors the right column, while bx and cy anchor the left column.
                int dy = 50;
                this["Settings"].AddChild("BLabel", new ViewLabel("Blood", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                            new Vector3(540, dy - 100, 0), 0f));

                this["Settings"].AddChild("BloodOn", new ViewGenericButton("On", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 140, 0), "Command-BloodOn", string.Empty));

                this["Settings"].AddChild("BloodOff", new ViewGenericButton("Off", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 140, 0), "Command-BloodOff", string.Empty));

                this["Settings"].AddChild("DLabel", new ViewLabel("Difficulty", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                            new Vector3(540, dy - 250, 0), 0f));

                this["Settings"].AddChild("DEasy", new ViewGenericButton("Easy", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 290, 0), "Command-DifficultyE", string.Empty));

                this["Settings"].AddChild("DHard", new ViewGenericButton("Normal", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 290, 0), "Command-DifficultyH", string.Empty));

                this["Settings"].AddChild("DSavage", new ViewGenericButton("Savage", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(860, dy - 290, 0), "Command-DifficultyS", string.Empty));

                this["Settings"].AddChild("CLabel", new ViewLabel("Compass", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                          new Vector3(540, dy - 400, 0), 0f));

                // Compass buttons again take two rows, here 90 apart.
                this["Settings"].AddChild("C2", new ViewGenericButton("Small", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 440, 0), "Command-Compass2", string.Empty));

                this["Settings"].AddChild("C0", new ViewGenericButton("Medium", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 440, 0), "Command-Compass0", string.Empty));

                this["Settings"].AddChild("C1", new ViewGenericButton("Large", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(860, dy - 440, 0), "Command-Compass1", string.Empty));

                this["Settings"].AddChild("C3", new ViewGenericButton("PC", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 530, 0), "Command-Compass3", string.Empty));

                this["Settings"].AddChild("C5", new ViewGenericButton("Swipe", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 530, 0), "Command-Compass5", string.Empty));


                this["Settings"].AddChild("HandednessLabel", new ViewLabel("Compass Position", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                          new Vector3(540, dy - 640, 0), 0f));
                this["Settings"].AddChild("HandednessLeft", new ViewGenericButton("Left", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 680, 0), "Command-HandednessLeft", string.Empty));
                this["Settings"].AddChild("HandednessRight", new ViewGenericButton("Right", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 680, 0), "Command-HandednessRight", string.Empty));

                this["Settings"].AddChild("FormFactorLabel", new ViewLabel("Form Factor", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                          new Vector3(540, dy - 780, 0), 0f));
                this["Settings"].AddChild("FormFactorSmall", new ViewGenericButton("Phone", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 820, 0), "Command-FormFactorSmall", string.Empty));
                this["Settings"].AddChild("FormFactorLarge", new ViewGenericButton("Tablet", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 820, 0), "Command-FormFactorLarge", string.Empty));

                this["Settings"].AddChild("ControllerLabel", new ViewLabel("Controller Input", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                          new Vector3(540, dy - 920, 0), 0f));
                this["Settings"].AddChild("ControllerOn", new ViewGenericButton("On", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(540, dy - 960, 0), "Command-ControllerOn", string.Empty));
                this["Settings"].AddChild("ControllerOff", new ViewGenericButton("Off", 150, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(700, dy - 960, 0), "Command-ControllerOff", string.Empty));

                // Edit Controls heads the left column at y -70, with master volume below it
                // starting at y -200.
                this["Settings"].AddChild("Keybinds", new ViewGenericButton("Edit Controls", 270, 100, ViewControlAnchor.TopLeft,
                                                     new Vector3(bx + 80, cy - 120, 0), "Command-Keybinds", string.Empty));

                this["Settings"].AddChild("VLabel", new ViewLabel("Master Volume", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                            new Vector3(bx + 80, cy - 250, 0), 0f));

                this["Settings"].AddChild("<", new ViewGenericButton("-", 60, 80, ViewControlAnchor.TopLeft,
                                         new Vector3(bx + 60, cy - 290, 0), "Command-VolumeDown", string.Empty));

                // The value label sits between the 60-wide minus and plus buttons, 20 lower than
                // them.
                this["Settings"].AddChild("Volume:", new ViewLabel("" + PlayerPrefs.GetInt("GlobalSoundVolume", 100), ViewLabelSize.Medium, ViewControlAnchor.TopLeft,
                                            new Vector3(bx + 180, cy - 310, 0), 0f));

                this["Settings"].AddChild(">", new ViewGenericButton("+", 60, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 310, cy - 290, 0), "Command-VolumeUp", string.Empty));

                this["Settings"].AddChild("MLabel", new ViewLabel("Music Volume", ViewLabelSize.Small, ViewControlAnchor.TopLeft,
                                                                            new Vector3(bx + 80, cy - 400, 0), 0f));

                this["Settings"].AddChild("m<", new ViewGenericButton("-", 60, 80, ViewControlAnchor.TopLeft,
                                         new Vector3(bx + 60, cy - 440, 0), "Command-MusicVolumeDown", string.Empty));

                this["Settings"].AddChild("Music:", new ViewLabel("" + PlayerPrefs.GetInt("GlobalMusicVolume", 100), ViewLabelSize.Medium, ViewControlAnchor.TopLeft,
                                            new Vector3(bx + 180, cy - 460, 0), 0f));

                this["Settings"].AddChild("m>", new ViewGenericButton("+", 60, 80, ViewControlAnchor.TopLeft,
                                 new Vector3(bx + 310, cy - 440, 0), "Command-MusicVolumeUp", string.Empty));


                // Flee sits below Quit here (y -610 against -490), the reverse of their order in
                // the phone layout.
                this["Settings"].AddChild("Flee", new ViewGenericButton("Flee", 270, 100, ViewControlAnchor.TopLeft,
                               new Vector3(bx + 80, cy - 660, 0), "Command-Flee", string.Empty));

                this["Settings"].AddChild("Quit", new ViewGenericButton("Quit", 270, 100, ViewControlAnchor.TopLeft,
                                  new Vector3(bx + 80, cy - 540, 0), "Command-Quit", string.Empty));


                AddControl("PanelScrollbar", new ViewPanelScrollbar(this["Settings"] as ViewPanel, ViewControlAnchor.MidRight,
                    new Vector3(-20, 0, -1), 600));
            }


        }

        /// <summary>
        /// Builds the controller navigation grid for the layout CreateControls chose. A cell names
        /// a top-level control, or a panel child as "Settings,child"; null cells are gaps. Rows and
        /// columns follow the on-screen arrangement of each layout.
        /// </summary>
        public override void AfterEnterView()
        {


            if (Rules.IsSmallFormFactor())
            {
                // Phone grid of 10 rows by 3 columns. The two volume rows share their rows with
                // Flee and Quit, and the blood row shares with Edit Controls, matching the third
                // column placed beside them.
                SetNavGrid(new String[,] {
                                        { "BackButton", null, null},
                                        { "Settings,<", "Settings,>", "Settings,Flee"},
                                        { "Settings,m<", "Settings,m>", "Settings,Quit"},
                                        { "Settings,BloodOn", "Settings,BloodOff", "Settings,Keybinds"},
                                        { "Settings,DEasy", "Settings,DHard", "Settings,DSavage"},
                                        { "Settings,C2", "Settings,C0", "Settings,C1"},
                                        { "Settings,C3", "Settings,C5", null},
                                        { "Settings,FormFactorSmall", "Settings,FormFactorLarge", null},
                                        { "Settings,HandednessLeft", "Settings,HandednessRight", null},
                                        { "Settings,ControllerOn", "Settings,ControllerOff", null}
                                        });

                // Focus starts on the master volume minus button.
                SelectDefault("Settings,<");
            }
            else
            {
                // For Non Phone use
                string[,] narr = new string[10, 6];

                // Back
                narr[0, 0] = "BackButton";

                // Columns 0 and 2 hold the left block and columns 3 to 5 hold the right-hand
                // option groups; column 1 is never filled. Rows pair left and right controls by
                // order rather than by exact height.
                narr[1, 0] = "Settings,Keybinds";
                narr[1, 3] = "Settings,BloodOn";
                narr[1, 4] = "Settings,BloodOff";


                // Sound 
                narr[2, 0] = "Settings,<";
                narr[2, 2] = "Settings,>";
                narr[2, 3] = "Settings,DEasy";
                narr[2, 4] = "Settings,DHard";
                narr[2, 5] = "Settings,DSavage";

                narr[3, 0] = "Settings,m<";
                narr[3, 2] = "Settings,m>";
                narr[3, 3] = "Settings,C2";
                narr[3, 4] = "Settings,C0";
                narr[3, 5] = "Settings,C1";
                narr[4, 0] = "Settings,Quit";
                narr[4, 3] = "Settings,C3";
                narr[4, 4] = "Settings,C5";

                // Flee is one row below Quit, matching its lower position in this layout.
                narr[5, 0] = "Settings,Flee";

                narr[6, 3] = "Settings,HandednessLeft";
                narr[6, 4] = "Settings,HandednessRight";

                narr[7, 3] = "Settings,FormFactorSmall";
                narr[7, 4] = "Settings,FormFactorLarge";

                narr[8, 3] = "Settings,ControllerOn";
                narr[8, 4] = "Settings,ControllerOff";

                narr[9, 3] = "Settings,FullScreenOn";
                narr[9, 4] = "Settings,FullScreenOff";


                SetNavGrid(narr);
                // Focus starts on Edit Controls, the top of the left column.
                SelectDefault("Settings,Keybinds");
            }


        }


        /// <summary>
        /// After each navigation step, scrolls the Settings panel toward the newly selected
        /// control. It then relayouts so the focused-button colouring in RadioSelected follows the
        /// selection. Only a selection whose Parent is not Panel causes a scroll.
        /// </summary>
        public override void AfterUINavigate()
        {
            if (CurrentlySelected != null && CurrentlySelected.Parent != Panel)
            {
                float buffer = 200;
                float topbuffer = 200;
                // Below y -384, the panel is scrolled by passing -y - 200, so the tablet Flee
                // button at y -610 passes 410. Above y 300, it passes -y + 200. Controls in
                // between cause no scroll.
                if (CurrentlySelected.Position.y < -384)
                {
                    (this["Settings"] as ViewPanel).Scroll(0, -CurrentlySelected.Position.y - buffer, false);
                }
                if (CurrentlySelected.Position.y > 300)
                {
                    (this["Settings"] as ViewPanel).Scroll(0, -CurrentlySelected.Position.y + topbuffer, false);
                }
            }
            // Runs whether or not a scroll happened, since the focused unchosen option is drawn
            // differently from the others.
            ViewLayout(false);
        }


        /// <summary>
        /// Each wheel unit scrolls 6 units with the sign reversed, so an Amount of 10 passes -60 to
        /// Scroll.
        /// </summary>
        public override void OnWheel(float Amount)
        {

            (this["Settings"] as ViewPanel).Scroll(0, -Amount * 6f, false);


        }


        /// <summary>
        /// Colours one Settings child as an option in a group. A chosen button is full white. An
        /// unchosen button that currently has focus gets white text on a 0.6 grey face. Any other
        /// unchosen button is half grey at half alpha. Type only matters when it is "Difficulty".
        /// </summary>
        public void RadioSelected(string ID, bool Selected, string Type = "")
        {
            // An ID that is not among the panel's children returns with no change, instead of
            // failing the lookups below.
            if (!this["Settings"].Controls.ContainsKey(ID))
            {
                return;
            }


            if (Selected)
            {
                (this["Settings"][ID] as ViewGenericButton).Font.botColor = new Color(1f, 1f, 1f, 1f);
                (this["Settings"][ID] as ViewGenericButton).Font.topColor = new Color(1f, 1f, 1f, 1f);
                (this["Settings"][ID] as ViewGenericButton).Face.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                // While Mode is "Dungeon", unchosen difficulty buttons become fully transparent
                // with outline and shadow turned off, so only the current difficulty shows.
                // OnCommand refuses difficulty changes in that mode.
                if (Type == "Difficulty" && Mode == "Dungeon")
                {
                    (this["Settings"][ID] as ViewGenericButton).Font.botColor = new Color(0, 0, 0, 0f);
                    (this["Settings"][ID] as ViewGenericButton).Font.topColor = new Color(0, 0, 0, 0f);
                    (this["Settings"][ID] as ViewGenericButton).Font.useOutline = false;
                    (this["Settings"][ID] as ViewGenericButton).Font.useShadow = false;
                    (this["Settings"][ID] as ViewGenericButton).Face.color = new Color(0, 0, 0, 0f);

                }
                else if (this["Settings"][ID] == CurrentlySelected)
                {
                    (this["Settings"][ID] as ViewGenericButton).Font.botColor = new Color(1f, 1f, 1f, 1);
                    (this["Settings"][ID] as ViewGenericButton).Font.topColor = new Color(1f, 1f, 1f, 1f);
                    (this["Settings"][ID] as ViewGenericButton).Face.color = new Color(0.6f, 0.6f, 0.6f, 0.6f);
                }
                else
                {
                    (this["Settings"][ID] as ViewGenericButton).Font.botColor = new Color(0.5f, 0.5f, 0.5f, .5f);
                    (this["Settings"][ID] as ViewGenericButton).Font.topColor = new Color(0.5f, 0.5f, 0.5f, .5f);
                    (this["Settings"][ID] as ViewGenericButton).Face.color = new Color(0.5f, 0.5f, 0.5f, .5f);


                }

            }


        }



        /// <summary>
        /// Recolours every option group from stored preferences. It returns at once unless this is
        /// ViewManager's current view, so calls made while another view is shown change nothing.
        /// </summary>
        public override void ViewLayout(bool bResized)
        {
            if (ViewManager.Manager.CurrentView != this)
            {
                return;
            }



            // Each group makes one RadioSelected call per button, comparing that button's value
            // against the same stored setting.
            RadioSelected("DSavage", Rules.GetDifficulty() == "Savage", "Difficulty");
            RadioSelected("DHard", Rules.GetDifficulty() == "Hard", "Difficulty");
            RadioSelected("DEasy", Rules.GetDifficulty() == "Easy", "Difficulty");
            // CompassSize values 0, 1, 2, 3 and 5 select C0 Medium, C1 Large, C2 Small, C3 PC and
            // C5 Swipe; any other value leaves none chosen. With no stored value, 0 picks Medium.
            RadioSelected("C0", Rules.GetPrefInt("CompassSize", 0) == 0);
            RadioSelected("C1", Rules.GetPrefInt("CompassSize", 0) == 1);
            RadioSelected("C2", Rules.GetPrefInt("CompassSize", 0) == 2);
            RadioSelected("C3", Rules.GetPrefInt("CompassSize", 0) == 3);
            RadioSelected("C5", Rules.GetPrefInt("CompassSize", 0) == 5);
            // Gore defaults to 1, so Blood shows as On when never set.
            RadioSelected("BloodOn", Rules.GetPrefInt("Gore", 1) == 1);
            RadioSelected("BloodOff", Rules.GetPrefInt("Gore", 1) == 0);

            // The stored flag is inverted: a DisableController of 0 means controller input is on.
            RadioSelected("ControllerOn", Rules.GetPrefInt("DisableController", 0) == 0);
            RadioSelected("ControllerOff", Rules.GetPrefInt("DisableController", 0) == 1);

            RadioSelected("FormFactorSmall", Rules.IsSmallFormFactor());
            RadioSelected("FormFactorLarge", Rules.IsLargeFormFactor());

            // Compares against the same "Left"/"Right" strings that OnCommand strips from the
            // Handedness commands.
            RadioSelected("HandednessLeft", Rules.GetHandedness() == "Left");
            RadioSelected("HandednessRight", Rules.GetHandedness() == "Right");

            
        }

        /// <summary>
        /// Refreshes the option colours, then enables Flee only when Mode is "Dungeon" and disables
        /// it otherwise, before the base enable runs.
        /// </summary>
        public override void OnEnabled()
        {
            ViewLayout(false);
            if (Mode == "Dungeon")
            {
                this["Settings"]["Flee"].Enable();
            }
            else
            {
                this["Settings"]["Flee"].Disable();
            }

            base.OnEnabled();
        }



        /// <summary>
        /// If a dungeon-affecting setting changed during this visit, rebuilds the Dungeon view and
        /// refreshes the player's heart display. The flag is cleared first so this happens once per
        /// change.
        /// </summary>
        public override void LeaveView()
        {
            if (bRecreateOnLeave && !bSkipRecreate)
            {
                bRecreateOnLeave = false;
                ViewManager.Manager["Dungeon"].Recreate();
                AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>().UpdateHearts();
            }
            base.LeaveView();
            // Reset after the base leave, so the debug-console press count starts over on every
            // visit.
            ConsoleCount = 0;

        }


        public override void Update()
        {
            // Sound is updated every frame while this view updates.
            SoundManager.Update();

            // Accept and Wait both fire the selected control's command.
            if (InputManager.GetInputDown("Accept") || InputManager.GetInputDown("Wait"))
            {
                // Nothing selected, or a selection with no command, ignores the press.
                if (CurrentlySelected == null || CurrentlySelected.SelectedCommand == null)
                {
                    return;
                }

                // Removes either prefix, so "Command-VolumeUp" arrives as "VolumeUp", the form
                // every branch of OnCommand matches against.
                OnCommand(CurrentlySelected.SelectedCommand.Replace("Command-", string.Empty).Replace("Command{nopunch}-", string.Empty));
            }

        }


        /// <summary>
        /// Tests the command against each branch in turn. Branches that don't return fall through
        /// to the later tests and end at return false, so some handled commands still report false.
        /// Prefix tests come before the exact ones.
        /// </summary>
        public override bool OnCommand(string Command)
        {
            Debug.Log("System command " + Command);
            // DifficultyE, DifficultyH and DifficultyS store "Easy", "Hard" and "Savage". In
            // Dungeon mode the change is refused but still reported as handled.
            if (Command.StartsWith("Difficulty"))
            {
                if (Mode == "Dungeon")
                {
                    return true;
                }
                if (Command.EndsWith("E"))
                {
                    Rules.SetPrefString("Difficulty", "Easy");
                }
                if (Command.EndsWith("H"))
                {
                    Rules.SetPrefString("Difficulty", "Hard");
                }
                if (Command.EndsWith("S"))
                {
                    Rules.SetPrefString("Difficulty", "Savage");
                }
                InternalLayout(false);
            }
            if (Command.StartsWith("Handedness"))
            {
                // Removing the prefix turns "HandednessLeft" into "Left" and "HandednessRight"
                // into "Right".
                Rules.SetHandedness(Command.Replace("Handedness", string.Empty));
                if (Mode == "Dungeon")
                {
                    bRecreateOnLeave = true;
                }
                InternalLayout(false);
                return true;
            }
            if (Command.Contains("Keybinds"))
            {
                // bSkipRecreate stays true only for the SetView call. Any LeaveView during the
                // switch skips the rebuild, and bRecreateOnLeave is then set so the rebuild
                // happens on a later leave in Dungeon mode.
                bSkipRecreate = true;
                ViewManager.Manager.SetView("Bindings");
                bSkipRecreate = false;
                if (Mode == "Dungeon")
                {
                    bRecreateOnLeave = true;
                }
                return true;
            }
            if (Command.StartsWith("Controller"))
            {
                // Any other command starting with "Controller" changes no setting, but still
                // relayouts and, in Dungeon mode, marks the dungeon for rebuilding.
                if (Command == "ControllerOn")
                {
                    Rules.SetPrefInt("DisableController", 0);
                }
                
                if (Command == "ControllerOff")
                {
                    Rules.SetPrefInt("DisableController", 1);
                }



                if (Mode == "Dungeon")
                {
                    bRecreateOnLeave = true;
                }
                InternalLayout(false);
            }

            // Stores 2 for tablet (1 for phone, below) and rebuilds the views through
            // ViewManager.Recreate. It then re-runs this view's enable, layout and grid setup so
            // the new arrangement gets a fresh navigation grid and default selection.
            if (Command.Contains("FormFactorLarge"))
            {
                Rules.SetPrefInt("FormFactor", 2);
                ViewManager.Manager.Recreate();
                OnEnabled();
                InternalLayout(false);
                AfterEnterView();
            }

            if (Command.Contains("FormFactorSmall"))
            {
                Rules.SetPrefInt("FormFactor", 1);
                ViewManager.Manager.Recreate();
                OnEnabled();
                InternalLayout(false);
                AfterEnterView();
            }

            // FullScreenOn saves the current window size before switching to the display's full
            // resolution. FullScreenOff restores the saved size in a window, using 1280x800 if
            // nothing was saved, at the display's current refresh rate.
            if (Command.StartsWith("FullScreen"))
            {
                if (Command == "FullScreenOn")
                {
                    Rules.SetPrefInt("WindowWidth", Screen.width);
                    Rules.SetPrefInt("WindowHeight", Screen.height);

                    Resolution res = Screen.currentResolution;
                    Screen.SetResolution(res.width, res.height, true, res.refreshRate);
                }
                if (Command == "FullScreenOff")
                {
                    Resolution res = Screen.currentResolution;
                    int vwidth = Rules.GetPrefInt("WindowWidth", 1280);
                    int vheight = Rules.GetPrefInt("WindowHeight", 800);

                    Screen.SetResolution(vwidth, vheight, false, res.refreshRate);
                }
                InternalLayout(false);
            }

            // "BloodOn" stores Gore 1 and "BloodOff" stores 0; other Blood-prefixed commands only
            // relayout.
            if (Command.StartsWith("Blood"))
            {
                if (Command == "BloodOn")
                {
                    Rules.SetPrefInt("Gore", 1);
                }

                if (Command == "BloodOff")
                {
                    Rules.SetPrefInt("Gore", 0);
                }
                InternalLayout(false);

            }

            if (Command.StartsWith("Compass"))
            {
                // The last character of the command is the size digit, so "Compass5" stores 5. The
                // value goes both to preferences and to ViewDungeon.CompassSize.
                int ComSize = System.Convert.ToInt32(Command[Command.Length - 1].ToString());
                Debug.LogWarning(ComSize);
                Rules.SetPrefInt("CompassSize", ComSize);
                ViewDungeon.CompassSize = ComSize;
                // Only marks the dungeon for rebuilding; the rebuild itself waits for LeaveView.
                if (Mode == "Dungeon")
                {
                    bRecreateOnLeave = true;
                }
                InternalLayout(false);
                return true;
            }

            if (Command == "Difficulty")
            {
                if (Rules.GetDifficulty() == "Easy")
                {
                    Rules.SetPrefString("Difficulty", "Hard");
                }
                else if (Rules.GetDifficulty() == "Hard")
                {
                    Rules.SetPrefString("Difficulty", "Easy");
                }

                (this["Settings"]["Difficulty"] as ViewGenericButton).Text = Rules.GetDifficulty();
            }

            // Forwarded to the adventure controller's own command handler.
            if (Command == "Flee")
            {
                AdventureController.Controller.Views_OnCommand("Flee");
                return true;
            }

            // The exact command "Fullscreen", with a lower-case s, does not match the "FullScreen"
            // prefix test above. It toggles Screen.fullScreen directly.
            if (Command == "Fullscreen")
            {
                Screen.fullScreen = !Screen.fullScreen;
                InternalLayout(false);
            }

            if (Command == "CompassSize")
            {
                int CompassSize = Rules.GetPrefInt("CompassSize", 0);
                CompassSize++;
                if (CompassSize > 5)
                {
                    CompassSize = 0;
                }
                Rules.SetPrefInt("CompassSize", CompassSize);
                ViewDungeon.CompassSize = CompassSize;
                if (Mode == "Dungeon")
                {
                    ViewManager.Manager["Dungeon"].Recreate();
                }
                InternalLayout(false);
                if (Mode == "Dungeon")
                {
                    AdventureController.Controller.Player.GetPart<QualeVel.Parts.Combat>().UpdateHearts();
                }
                return true;
            }

            if (Command == "Gore")
            {
                Rules.SetPrefInt("Gore", 1 - Rules.GetPrefInt("Gore", 1));
                (this["Settings"]["Gore"] as ViewGenericButton).Text = "Gore: " + (Rules.GetPrefInt("Gore", 1) != 1 ? "No" : "Yes");
            }

            // Volume moves in steps of 10, clamped to 0..100, with a default of 100. For example,
            // 30 becomes 20 and 0 stays 0. The label is rewritten and SoundManager rereads the
            // preferences.
            if (Command == "VolumeDown")
            {
                PlayerPrefs.SetInt("GlobalSoundVolume", Math.Max(0, PlayerPrefs.GetInt("GlobalSoundVolume", 100) - 10));
                (this["Settings"]["Volume:"] as ViewLabel).Text = "" + PlayerPrefs.GetInt("GlobalSoundVolume");
                SoundManager.UpdateFromPrefs();
                return true;
            }

            if (Command == "VolumeUp")
            {
                PlayerPrefs.SetInt("GlobalSoundVolume", Math.Min(100, PlayerPrefs.GetInt("GlobalSoundVolume", 100) + 10));
                (this["Settings"]["Volume:"] as ViewLabel).Text = "" + PlayerPrefs.GetInt("GlobalSoundVolume");
                // Every press that leaves the volume at 100 counts, including presses made while
                // it is already at 100. The eighth such press in one visit sets
                // DebugConsole.IsOpen.
                if (PlayerPrefs.GetInt("GlobalSoundVolume") == 100)
                {
                    ConsoleCount++;
                }
                if (ConsoleCount > 7)
                {
                    DebugConsole.IsOpen = true;
                }
                SoundManager.UpdateFromPrefs();
                return true;
            }


            // Same steps and clamping as master volume. SoundManager.Update also runs at once, so
            // the new music level applies before the next frame's Update.
            if (Command == "MusicVolumeDown")
            {
                PlayerPrefs.SetInt("GlobalMusicVolume", Math.Max(0, PlayerPrefs.GetInt("GlobalMusicVolume", 100) - 10));
                (this["Settings"]["Music:"] as ViewLabel).Text = "" + PlayerPrefs.GetInt("GlobalMusicVolume");
                SoundManager.UpdateFromPrefs();
                SoundManager.Update();
                return true;
            }

            if (Command == "MusicVolumeUp")
            {
                PlayerPrefs.SetInt("GlobalMusicVolume", Math.Min(100, PlayerPrefs.GetInt("GlobalMusicVolume", 100) + 10));
                (this["Settings"]["Music:"] as ViewLabel).Text = "" + PlayerPrefs.GetInt("GlobalMusicVolume");
                SoundManager.UpdateFromPrefs();
                SoundManager.Update();
                return true;
            }



            // Once the curtains close, a running town is stopped, unloaded and the "Main Menu"
            // scene is loaded, and a running adventure is closed toward "Main Menu". Both checks
            // run, so both actions happen if both controllers exist.
            if (Command == "MainMenu")
            {
                ViewEffects.CloseCurtains(delegate{
                    if (TownController.Instance != null) 
                    {
                        TownController.Instance.bStarted = false;
                        TownController.Instance.Unload();
                        UnityEngine.Application.LoadLevel("Main Menu");
                    }
                    if (AdventureController.Controller != null)
                    {
                        AdventureController.Controller.Close("Main Menu");
                    }
                });
                
            }

            // Asks for confirmation in a yes/no dialog. On yes it calls SteamManager.Quit, then
            // clears bStarted on whichever controllers exist once the curtains close.
            if (Command == "Quit")
            {
                string Message = "Quit Game";

                string Description = "Are you sure you want to quit the game?";
                
                ViewGenericYesNo.Show(Message, Description, delegate
                {
                    SteamManager.Quit();
                    
                    ViewEffects.CloseCurtains(delegate{
                        if (TownController.Instance != null) 
                        {
                            TownController.Instance.bStarted = false;
                        }
                        if (AdventureController.Controller != null)
                        {
                            AdventureController.Controller.bStarted = false;
                        }
                    });
                });


                return true;
            }
            // From Town, Back returns to the view recorded in WorldmapView.BackTo. From any other
            // Mode, it opens the view named by Mode itself.
            if (Command == "Back")
            {
                if (Mode == "Town")
                {
                    Manager.SetView(WorldmapView.BackTo);
                }
                else
                {
                    Manager.SetView(Mode);
                }
                return true;
            }
            // Reached by unmatched commands, and also by branches above that don't return, such as
            // Blood, Controller, FormFactor and the Difficulty prefix outside Dungeon mode.
            return false;
        }

    }
}
