/*
 * Builds and drives the results screen shown when a dungeon run ends. CreateControls lays out the
 * header, footer, two buttons and a vertical panel of reward tiles built from the controller's
 * awards, items and jewels, and Create then stacks those tiles and sets the scroll range from
 * their heights. EnterView reads FinishState, which must be set beforehand, records the outcome in
 * prefs, rebuilds the controls and then adjusts the heading, header width, buttons and navigation.
 * Update scrolls the panel on its own until the player scrolls it. Keyboard input and button
 * commands both end in OnCommand, which closes either to the adventure or to the town.
 */
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Results screen shown when a dungeon run ends; FinishState selects won, lost or fled text,
    /// sound, buttons and which button starts selected.
    /// </summary>
    class DungeonCompleteView : View
    {
        static public string JobCommand = string.Empty;
        static public string Building = "Farm";

        /// <summary>
        /// Read only in EnterView, where it picks the sound, the stored counter, the heading text,
        /// the visible buttons and the default selection, so it must be assigned before the view is
        /// entered.
        /// </summary>
        public DungeonFinishState FinishState;
        public float ScreenPercentage = 1;
        /// <summary>
        /// While true, the tile panel drifts by itself each frame. A wheel or key scroll, or a drag
        /// of the panel, clears it, and nothing here sets it back.
        /// </summary>
        public bool bForceScroll = true;

        public override void CreateControls()
        {
            AddControl("DialogBackground", new ViewBackground("AdventureUIAtlas1,bg", 0, 1));
            this["DialogBackground"].Offset = new Vector3(0, 0, 50);
            // The wide provisional scroll range set just below is replaced in Create once the tile
            // heights are known.
            AddControl("TilePanel", new ViewPanel(ViewPanelScrolling.Vertical, ViewControlAnchor.TopCenter));

            (this["TilePanel"] as ViewPanel).ScrollMin = -10000;
            (this["TilePanel"] as ViewPanel).ScrollMax = 10000;

            // The header has three pieces: the middle strip is stretched to 400 and the side caps
            // sit 200 either side of centre, with the right one mirrored. On a win, EnterView
            // changes all three together to 600 wide and 300 either side.
            this["TilePanel"].AddChild("HeaderLeft", new ViewImage("AdventureUIAtlas1,header_bg_side", ViewControlAnchor.TopCenter, new Vector3(-200, -20, 1), 1, false));
            this["TilePanel"].AddChild("HeaderMid", new ViewImage("AdventureUIAtlas1,header_bg_middle", ViewControlAnchor.TopCenter, new Vector3(0, -20, 1), 1, false));
            (this["TilePanel"]["HeaderMid"] as ViewImage).Sprite.width = 400;
            this["TilePanel"].AddChild("HeaderRight", new ViewImage("AdventureUIAtlas1,header_bg_side", ViewControlAnchor.TopCenter, new Vector3(200, -20, 1), 1, false));
            (this["TilePanel"]["HeaderRight"] as ViewImage).Sprite.HFlip();
            // This is a placeholder heading; EnterView overwrites it for the won, lost and fled
            // states after the rebuild.
            this["TilePanel"].AddChild("CompleteText", new ViewLabel("You won!", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -35, -2)));

            AddControl("FooterLeft", new ViewImage("AdventureUIAtlas1,screen_bottom_bg_corner", ViewControlAnchor.BotLeft, new Vector3(0, 0, -10), 1, false));
            (this["FooterLeft"] as ViewImage).Sprite.HFlip();
            AddControl("FooterMid", new ViewImage("AdventureUIAtlas1,screen_bottom_bg_middle", ViewControlAnchor.BotCenter, new Vector3(0, 0, -10), 1, false));
            (this["FooterMid"] as ViewImage).Sprite.width = Screen.width - 44 * AdventureController.Controller.GetOnePix().x;
            AddControl("FooterRight", new ViewImage("AdventureUIAtlas1,screen_bottom_bg_corner", ViewControlAnchor.BotRight, new Vector3(0, 0, -10), 1, false));

            // Award tiles are numbered from 1, so each ID is unique and contains "Tile", which
            // Create relies on to find and stack them.
            int AwardTile = 1;
            // Summed afresh each time the screen is built, since EnterView rebuilds it.
            AdventureController.Controller.RewardGoldCollected = 0;
            foreach (string Award in AdventureController.Controller.AwardsCollected)
            {
                // "G:<amount>" adds to the gold total, so "G:25" and "G:10" give 35; a non-numeric
                // amount makes int.Parse throw. A bare "J" gets no tile, and any other string gets
                // its own tile tagged "Award:" plus the string.
                if (Award.StartsWith("G:") == true)
                {
                    // The gold awards' amounts, after the prefix, are summed for the gold tile.
                    AdventureController.Controller.RewardGoldCollected += int.Parse(Award.Split(':')[1]);
                }
                else if (Award == "J")
                {
                }
                else
                {
                    if (Panel.Controls.ContainsKey("TilePanel") == false)
                    {
                        Debug.Log("Hrm");
                    }
                    this["TilePanel"].AddChild("AwardTile" + AwardTile, new ResultRewardTile(ViewControlAnchor.TopCenter, "Award:" + Award, new Vector3(0, -120, 20)));
                    AwardTile++;
                }
            }

            int ItemTile = 1;
            // Each item entry becomes a tile carrying its Message, with numbering kept separate
            // from the award tiles.
            foreach (AdventureController.CollectionEntry Entry in AdventureController.Controller.ItemEntries)
            {
                this["TilePanel"].AddChild("ItemTile" + ItemTile, new ResultRewardTile(ViewControlAnchor.TopCenter, "Item:" + Entry.Message, new Vector3(0, -120, 20)));
                ItemTile++;
            }

            // A single jewel tile stands for all jewels and appears only if jewels were listed or
            // counted. Its offset, like every tile offset here, is overwritten by Create.
            if (AdventureController.Controller.JewelEntries.Count > 0 || AdventureController.Controller.JewelsCollected > 0)
            {
                this["TilePanel"].AddChild("JewelTile", new ResultRewardTile(ViewControlAnchor.TopCenter, "Jewel", new Vector3(0, -540, 20)));
            }

            // The gold tile is always added, even when no gold award was found and the total is 0.
            // It comes after RewardGoldCollected has been summed above.
            this["TilePanel"].AddChild("GoldTile", new ResultRewardTile(ViewControlAnchor.TopCenter, "Gold", new Vector3(0, -120, 20)));

            // Both buttons start side by side at -150 and 150; EnterView moves, hides or centres
            // them by outcome. Their commands carry the "Command-" prefix, which Update strips
            // before calling OnCommand.
            AddControl("ReturnButton", new ViewGenericButton("Return to Map", AssetManager.BrownButtonPrefab, 240, 65, ViewControlAnchor.BotCenter, new Vector3(-150, 20, -52), "Command-Return"));
            AddControl("TryAgainButton", new ViewGenericButton("Try Again", AssetManager.BrownButtonPrefab, 240, 65, ViewControlAnchor.BotCenter, new Vector3(150, 20, -52), "Command-TryAgain"));
        }

        /// <summary>
        /// Any scroll by wheel or by North/South input also ends the automatic drift. The amount is
        /// negated and scaled by 6, so a wheel step of 1 scrolls the panel by -6.
        /// </summary>
        public override void OnWheel(float Amount)
        {
            bForceScroll = false;
            (this["TilePanel"] as ViewPanel).Scroll(0, -Amount * 6, true);
        }

        public override void Update()
        {
            // Nothing runs, input handling included, until the view manager has a camera.
            if (ViewManager.Manager.Camera == null)
            return;
			
			// The visible width follows from the orthographic camera: height is twice
			// orthographicSize, and width scales that by the screen aspect. For example, size 384
			// on a 1024×768 screen gives 768 by 1024, so the middle footer becomes 980 wide.
			float height = ViewManager.Manager.Camera.GetComponent<Camera>().orthographicSize * 2;
            float width = height * Screen.width / Screen.height;
            (this["FooterMid"] as ViewImage).Sprite.width = width - 44;

            // Once the player drags the panel, the auto-scroll flag is cleared for good. Until
            // then, the panel is pushed with deltaTime × 120 each frame.
            if ((this["TilePanel"] as ViewPanel).BeingScrolled == true || bForceScroll == false)
            {
                bForceScroll = false;
            }
            else
            {
                (this["TilePanel"] as ViewPanel).VScrollForce(Time.deltaTime * 120);
            }

            // Holding North or South scrolls 100 units per second before the ×6 in OnWheel, and it
            // also stops the auto-scroll.
            if (InputManager.GetInput("North") == true)
            {
                OnWheel(Time.deltaTime * 100);
            }

            if (InputManager.GetInput("South") == true)
            {
                OnWheel(Time.deltaTime * -100);
            }

            // Accept or Wait activates the selected button: its command loses the "Command-" or
            // "Command{nopunch}-" prefix, so "Command-Return" reaches OnCommand as "Return".
            // Nothing happens if nothing is selected or the selection has no command.
            if (InputManager.GetInputDown("Accept") == true || InputManager.GetInputDown("Wait") == true)
            {
                if (CurrentlySelected == null || CurrentlySelected.SelectedCommand == null)
                {
                    return;
                }

                OnCommand(CurrentlySelected.SelectedCommand.Replace("Command-", string.Empty).Replace("Command{nopunch}-", string.Empty));
            }
        }

        /// <summary>
        /// Runs base.Create first, then stacks every panel child whose ID contains "Tile", top to
        /// bottom, in the order the panel's Controls collection yields them.
        /// </summary>
        public override void Create()
        {
            base.Create();

            // YOffset is the running vertical position; each tile sits its height plus 40 below
            // the previous one.
            float YOffset = -120;
            // TotalHeight adds a tile's spacing only when the next tile is reached, so the last
            // tile's height is left out. For example, tiles 100, 80 and 60 high land at -120, -260
            // and -380, giving a scroll range of 0 to 260.
            float LastHeight = 0;
            float TotalHeight = 0;
            foreach (ViewControl Control in this["TilePanel"].Controls.Values)
            {
                if (Control.ID.Contains("Tile"))
                {
                    TotalHeight += LastHeight;
                    Control.Offset = new Vector3(0, YOffset, 20);
                    YOffset -= (Control.Height + 40);
                    LastHeight = Control.Height + 40;
                }
            }

            (this["TilePanel"] as ViewPanel).ScrollMin = 0;
            (this["TilePanel"] as ViewPanel).ScrollMax = TotalHeight;
            (this["TilePanel"] as ViewPanel).Scroll(0, 0, false);
        }

        /// <summary>
        /// North and South return true, matching their use for scrolling in Update; every other
        /// direction returns false.
        /// </summary>
        public override bool OnUINavigate(string Dir)
        {
            if (Dir == "North" || Dir == "South") return true;

            return false;
        }

        public override void EnterView()
        {
            // The win sound and the stored win for the chosen dungeon and class come before the
            // rebuild and happen once per entry into the view.
            if (FinishState == DungeonFinishState.Won)
            {
                SoundManager.PlaySound("Win");
                Rules.SetWonDungeon(PickEquipmentView.Dungeon, PickClassView.SelectedClass, true);
            }

            // Rebuilds the screen, which re-sums the gold and re-lays the tiles. The label, header
            // and button changes below follow it so that they apply to the freshly built controls.
            Recreate();

            if (FinishState == DungeonFinishState.Won)
            {
                (this["TilePanel"]["CompleteText"] as ViewLabel).Text = "You defeated the dungeon!";
                (this["TilePanel"]["HeaderLeft"] as ViewImage).Offset = new Vector3(-300, -20, 1);
                (this["TilePanel"]["HeaderMid"] as ViewImage).Sprite.width = 600;
                (this["TilePanel"]["HeaderRight"] as ViewImage).Offset = new Vector3(300, -20, 1);

                // A win offers no retry: the button is disabled and hidden, and Return is centred
                // and becomes the only cell in the nav grid.
                this["TryAgainButton"].Disable();
                this["TryAgainButton"].bHidden = true;

                this["ReturnButton"].Offset = new Vector3(0, 20, -52);

                SetNavGrid(new string[,]
                {
				    { "ReturnButton" }
				});

                SelectDefault("ReturnButton");
            }
            else
            {
                // Any other outcome puts both buttons back at their side-by-side places, with a
                // two-cell nav grid.
                this["ReturnButton"].Offset = new Vector3(-150, 20, -52);
                this["TryAgainButton"].Offset = new Vector3(150, 20, -52);
                SetNavGrid(new string[,]
                {
				    { "ReturnButton", "TryAgainButton" }
				});
            }

            // A loss plays the sad sound, adds one to the stored death count (which starts from 0
            // when unset) and preselects Try Again.
            if (FinishState == DungeonFinishState.Lost)
            {
                SoundManager.PlaySound("Sad");

                Rules.SetPrefInt("N_Die", Rules.GetPrefInt("N_Die", 0) + 1);

                (this["TilePanel"]["CompleteText"] as ViewLabel).Text = "You died.";
                (this["TilePanel"]["HeaderLeft"] as ViewImage).Offset = new Vector3(-200, -20, 1);
                (this["TilePanel"]["HeaderMid"] as ViewImage).Sprite.width = 400;
                (this["TilePanel"]["HeaderRight"] as ViewImage).Offset = new Vector3(200, -20, 1);

                SelectDefault("TryAgainButton");
            }
            // Fleeing adds one to the stored flee count and preselects Return; it plays no sound.
            if (FinishState == DungeonFinishState.Fled)
            {
                Rules.SetPrefInt("N_Fled", Rules.GetPrefInt("N_Fled", 0) + 1);

                (this["TilePanel"]["CompleteText"] as ViewLabel).Text = "You fled the dungeon.";
                (this["TilePanel"]["HeaderLeft"] as ViewImage).Offset = new Vector3(-200, -20, 1);
                (this["TilePanel"]["HeaderMid"] as ViewImage).Sprite.width = 400;
                (this["TilePanel"]["HeaderRight"] as ViewImage).Offset = new Vector3(200, -20, 1);

                SelectDefault("ReturnButton");
            }

            // Lays the view out again so the moved offsets and new widths take effect.
            InternalLayout(false);
        }

        /// <summary>
        /// Space or Escape returns to the map and T retries. Every key is reported as handled.
        /// </summary>
        public override bool AnyKeyDown()
        {
            if (Input.GetKeyDown(KeyCode.Space) == true ||
                Input.GetKeyDown(KeyCode.Escape) == true)
            {
                OnCommand("Return");
            }

            if (Input.GetKeyDown(KeyCode.T) == true)
            {
                OnCommand("TryAgain");
            }

            return true;
        }

        /// <summary>
        /// Matching uses Contains, and TryAgain is tested first, so a command holding both words
        /// retries.
        /// </summary>
        public override bool OnCommand(string Command)
        {
            if (Command.Contains("TryAgain") == true)
            {
                // A retry restarts the same dungeon at level 1 and copies the run's starting
                // equipment back into the equipment picks before closing to the adventure.
                AdventureController._CurrentDungeon = PickEquipmentView.Dungeon;
                AdventureController._CurrentLevel = 1;

                PickEquipmentView.Weapon = AdventureController.OriginalWeapon;
                PickEquipmentView.Armor = AdventureController.OriginalArmor;
                PickEquipmentView.Accessory = AdventureController.OriginalAccessory;
                PickEquipmentView.Consumable = AdventureController.OriginalConsumable;

                AdventureController.Controller.Close("Adventure");
            }
            else 
                if (Command.Contains("Return") == true)
            {
                // Returning clears the stored starting equipment, counts one more finished
                // adventure and closes to the town.
                AdventureController.OriginalWeapon = null;
                AdventureController.OriginalAccessory = null;
                AdventureController.OriginalArmor = null;
                AdventureController.OriginalConsumable = null;

                Rules.SetPrefInt("N_Adv", Rules.GetPrefInt("N_Adv", 0) + 1);

                AdventureController.Controller.Close("Town");
            }

            // The method returns false for every command, whether handled or not.
            return false;
        }
    }
}
