/*
 * A map marker for one dungeon. Create builds the icon button, shadow, ring and label, plus one
 * star image for every key in ClassManager.Class. Each time the marker is enabled, OnEnabled
 * restyles these from saved progress and the tutorial stage: unlocked or grey, star colours by the
 * difficulty won, and stars spread on an arc by the count of unlocked classes. A win with any
 * unlocked class adds a closed gold chest while the "_MegaChest" preference is 0. Tapping it sends
 * "MegaChest"+Dungeon to OnCommand, which plays the reward effects, sets both chest preferences
 * and, half a second later, lets CheckMegaAward switch to the PickReward view.
 */
using System;
using System.Linq;
using UnityEngine;

namespace QualeVel
{
    class DungeonControl : ViewControl
    {
        /// <summary>
        /// Dungeon ID; it builds the command strings, preference keys, the "_Easy" factory lookup
        /// and the label's initial text.
        /// </summary>
        string Dungeon;
        /// <summary>
        /// Dungeon that must be won first; null means there is no prerequisite.
        /// </summary>
        string Previous;
        /// <summary>
        /// Tutorial stage needed to unlock; the constructor always overwrites this 2 with its
        /// MinTutorial argument, which defaults to 3.
        /// </summary>
        int MinimumTutorial = 2;
        /// <summary>
        /// Lifts only the Previous-dungeon requirement; the tutorial stage check in OnEnabled still
        /// applies.
        /// </summary>
        bool bForceUnlock;
        /// <summary>
        /// Set once the chest is tapped; from then on Highlight targets the icon again, though the
        /// faded chest stays a child of it.
        /// </summary>
        public bool bChestOpened;
        
        /// <summary>
        /// Written by OnEnabled on every enable; false until the first enable.
        /// </summary>
        public bool Unlocked;

        /// <summary>
        /// 1.4 on small form factors, set at the start of Create; every sprite scale and the star
        /// radius (45 * Scale) depend on it, so Create must run before OnEnabled.
        /// </summary>
        float Scale = 1.0f;

        public DungeonControl(string _Dungeon, string _Previous, Vector3 _Offset, bool bForceUnlocked = false, int MinTutorial=3)
        {
            bForceUnlock = bForceUnlocked;
            Previous = _Previous;
            Dungeon = _Dungeon;
            Offset = _Offset;
            MinimumTutorial = MinTutorial;
        }

        public override void Create()
        {
            // Scale has to be set before any child is built, because each child reads it.
            if (Rules.IsSmallFormFactor())
            {
                Scale = 1.4f;
            }

            // The icon button sends "Command-SelectDungeon:"+Dungeon, the same target that
            // SelectedCommand holds until a chest replaces it.
            AddChild("Icon", new ButtonControl("MapAtlas1,location_green", ViewControlAnchor.MidCenter, new Vector3(0, 0, 0), "Command-SelectDungeon:" + Dungeon, 1.0f));
            (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);

            Anchor = ViewControlAnchor.MidCenter;
            // The size is taken from the icon at a quarter scale; Height also gets 64 added and
            // then places the label at Height / 2 + 25.
            Width = Controls["Icon"].Width * 0.25f;
            Height = Controls["Icon"].Height * 0.25f + 64;

            // Shadow and ring sit at z 6 and 5, behind the icon at 0, while the label (-1), stars
            // (-2), missive (-20) and chest (-50) use negative z.
            AddChild("Shadow", new ViewImage("MapAtlas1,location_shadow", ViewControlAnchor.MidCenter, new Vector3(0, 0, 6), Scale));
            AddChild("Ring", new ViewImage("MapAtlas1,location_white_circle", ViewControlAnchor.MidCenter, new Vector3(0, 0, 5), Scale));
            (this["Ring"] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);

            if (Rules.IsSmallFormFactor())
            {
                AddChild("Label", new ViewLabel(Dungeon, ViewLabelSize.Medium, ViewControlAnchor.MidCenter, new Vector3(0, Height / 2.0f + 25, -1), 0.0f));
                (this["Label"] as ViewLabel).Font.ppfScale = new Vector2(0.8f, 0.8f);
            }
            else
            {
                AddChild("Label", new ViewLabel(Dungeon, ViewLabelSize.Tiny, ViewControlAnchor.MidCenter, new Vector3(0, Height / 2.0f + 25, -1), 0.0f));
            }



            // A star is made for every class, unlocked or not; OnEnabled blanks the locked ones
            // and moves the unlocked ones. The negated vector gives a starting offset of (15,
            // -(icon height / 2 + 26), 2), which OnEnabled overwrites for unlocked classes.
            foreach (var Key in ClassManager.Class.Keys)
            {
                AddChild("Star" + Key, new ViewImage("MapAtlas1,star_empty", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, -new Vector3(-15.0f, Controls["Icon"].Height / 2.0f + 26, -2), false));
                (this["Star" + Key] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
            }


            
            // OnEnabled sets this again and may swap it for the chest command.
            SelectedCommand = "SelectDungeon:" + Dungeon;

            SetNoTween();
        }

        /// <summary>
        /// Finishes any running tween on each star, such as the reveal fade, before hiding it; this
        /// needs a star for every key in ClassManager.Class, as made in Create.
        /// </summary>
        public override void OnDisable()
        {
            foreach (var Key in ClassManager.Class.Keys)
            {
                iTween.Finish(this["Star" + Key].Elements["ButtonFace"]);
                this["Star" + Key].Hide();
            }

        }

        /// <summary>
        /// Shows the reward picker while the "_MegaAward" preference is above 0. The dungeon is
        /// stored in the static ViewPickReward.Dungeon before the view changes, so the new view can
        /// read it. The preference is not cleared here.
        /// </summary>
        public void CheckMegaAward()
        {
            if (Rules.GetPrefInt(Dungeon + "_MegaAward", 0) > 0)
            {
                ViewPickReward.Dungeon = Dungeon;
                SoundManager.PlaySound("Win");
                ViewManager.Manager.SetView("PickReward");
            }
        }

        /// <summary>
        /// Only "MegaChest"+Dungeon is handled; it returns true even when the chest is gone or
        /// already opened, so the command stops here. Any other ID returns false.
        /// </summary>
        public override bool OnCommand(string ID)
        {
            if (ID == "MegaChest" + Dungeon)
            {
                // The "_MegaChest" check stops a second opening, because that preference is set to
                // 1 below.
                if (this["Icon"].HasChild("Chest") && Rules.GetPrefInt(Dungeon + "_MegaChest", 0) == 0)
                {
                    // Removes the highlight before the chest starts fading.
                    Highlight(false, false);

                    this["Icon"].GetChild<ButtonControl>("Chest").Image = "BaseItemAtlas1,GoldChestOpen";
                    // Fades to alpha 0 over 1.25 s instead of destroying the chest, so
                    // HasChild("Chest") stays true; bChestOpened is what later tells Highlight
                    // that the chest is open.
                    iTween.FadeTo(this["Icon"].GetChild<ButtonControl>("Chest").Sprite.gameObject, 0.0f, 1.25f);
                    bChestOpened = true;

                    // The reward visuals depend on a substring of the name. A name with "Woods" or
                    // "Swamp2" gets one iron bar and 7 coins (i runs -3..3). "Hills2" gets a tome
                    // and 7 coins. Any other dungeon gets 31 coins (-15..15). The loop variable
                    // only sets the count.
                    if (Dungeon.Contains("Woods") || Dungeon.Contains("Swamp2"))
                    {
                        // Each projectile starts at the chest's world position and gets random
                        // values from 45–135 and 700–1000 and a (0, -1800, 0) vector.
                        QualeVel.Particles.ParticleManager.AddProjectile("TownUIAtlas1,icon_iron_bar", this["Icon"].GetChild<ButtonControl>("Chest").Sprite.gameObject.transform.position, Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1.0f);
                        for (int i = -3; i <= 3; i++)
                        {
                            QualeVel.Particles.ParticleManager.AddProjectile("TownUIAtlas1,icon_coin", this["Icon"].GetChild<ButtonControl>("Chest").Sprite.gameObject.transform.position, Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1.0f);
                        }

                    }
                    else if (Dungeon.Contains("Hills2"))
                    {
                        QualeVel.Particles.ParticleManager.AddProjectile("BaseAtlas1,Tome", this["Icon"].GetChild<ButtonControl>("Chest").Sprite.gameObject.transform.position, Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1.0f);
                        for (int i = -3; i <= 3; i++)
                        {
                            QualeVel.Particles.ParticleManager.AddProjectile("TownUIAtlas1,icon_coin", this["Icon"].GetChild<ButtonControl>("Chest").Sprite.gameObject.transform.position, Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1.0f);
                        }
                    }
                    else
                    {
                        for (int i = -15; i <= 15; i++)
                        {
                            QualeVel.Particles.ParticleManager.AddProjectile("TownUIAtlas1,icon_coin", this["Icon"].GetChild<ButtonControl>("Chest").Sprite.gameObject.transform.position, Rules.Random(45, 135), Rules.Random(700, 1000), new Vector3(0, -1800, 0), 1.0f);
                        }
                    }
                    
                    SoundManager.PlaySound("Coin");

                    // "_MegaAward" is what CheckMegaAward reads; "_MegaChest" stops OnEnabled from
                    // adding the chest again.
                    Rules.SetPrefInt(Dungeon + "_MegaAward", 1);
                    Rules.SetPrefInt(Dungeon + "_MegaChest", 1);

                    // The half-second delay lets the sound and projectiles start before the view
                    // may change.
                    After(0.5f, (() =>
                    {
                        CheckMegaAward();
                    }));
                }

                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Runs the same delayed check on each enable, so PickReward opens whenever "_MegaAward" is
        /// still above 0 at that point.
        /// </summary>
        public override void AfterEnabled()
        {
            After(0.5f, (() =>
            {
                CheckMegaAward();
            }));
        }

        /// <summary>
        /// Shows a message icon on the marker while any active quest points at this dungeon, and
        /// removes it when none does.
        /// </summary>
        public void CheckMissives()
        {
            bool bHasMissive = false;

            // Refreshes the quest manager first so that ActiveQuests is current; if it is null,
            // the icon is neither added nor removed.
            QuestManager.Update();
            if (QuestManager.ActiveQuests != null)
            {
                foreach (string Quest in QuestManager.ActiveQuests)
                {
                    // Quest IDs missing from QuestFactory are skipped rather than looked up.
                    if (QuestFactory.Factory.Quests.ContainsKey(Quest) && QuestFactory.Factory.Quests[Quest].Dungeon == Dungeon)
                    {
                        bHasMissive = true;

                        // Several matching quests still produce only one icon.
                        if (!this["Icon"].HasChild("Missive"))
                        {
                            this["Icon"].AddChild("Missive", new ButtonControl("TownUIAtlas1,icon_message", ViewControlAnchor.MidCenter, new Vector3(64, 32, -20), "Command-Quests")).Enable();
                            this["Icon"]["Missive"].Elements["ButtonFace"].transform.localScale = new Vector3(0.5f * Scale, 0.5f * Scale, 1.0f);
                            // Lays out again so the new icon gets its position right away.
                            InternalLayout();
                        }



                    }


                }

                if (!bHasMissive && this["Icon"].HasChild("Missive"))
                {
                    this["Icon"].DestroyControl("Missive");
                }
            }


        }

        /// <summary>
        /// While a chest is present and not yet opened, the highlight goes to the chest instead of
        /// the icon. The blip sound plays only when turning the highlight on with bDoSounds.
        /// </summary>
        public override void Highlight(bool bEnable, bool bDoSounds)
        {
            if (this["Icon"].HasChild("Chest") && !bChestOpened)
            {
                this["Icon"]["Chest"].Highlight(bEnable, bDoSounds);

            }
            else
            {
                this["Icon"].Highlight(bEnable, bDoSounds);
            }


            if (bEnable)
            {
                if (bDoSounds)
                {
                    SoundManager.PlaySound("blip_click");
                }
            }
        }

        /// <summary>
        /// Rebuilds all visual state from the preferences each time, so progress made elsewhere
        /// shows up on the next enable.
        /// </summary>
        public override void OnEnabled()
        {
            // Resets to the dungeon command; the chest branch below may replace it.
            SelectedCommand = "SelectDungeon:" + Dungeon;

            // Every child whose ID contains "Dot" is treated as a ViewImage. It is tagged
            // "nouitween" here and recoloured in the branches below.
            foreach (ViewControl Control in Controls.Values)
            {
                if (Control.ID.Contains("Dot"))
                {
                    (this[Control.ID] as ViewImage).Elements["ButtonFace"].tag = "nouitween";
                }
            }
            (this["Icon"] as ButtonControl).HighlightOffset = new Vector3(-11, 0, 0);

            CheckMissives();

            // The star arc is measured in degrees, with -90 as its centre.
            float Angle = -90;

            // At tutorial stage -4000, Woods1 is unlocked without checking MinimumTutorial or
            // Previous. The body of this branch is otherwise the same as the unlocked branch
            // below.
            if (Dungeon == "Woods1" && TownController.Instance.TutorialStage == -4000)
            {
                Unlocked = true;
                (this["Ring"] as ViewImage).Image = "MapAtlas1,location_white_circle";
                (this["Ring"] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                // Icon colour: red if never won on any level, green if won with every class, gold
                // otherwise.
                if (!Rules.WonDungeonOnAnyLevel(Dungeon))
                {
                    (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_red";
                    (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_red";
                    (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_red_light";
                    (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                }
                else if (Rules.WonDungeonWithEveryClass(Dungeon))
                {
                    (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_green";
                    (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_green";
                    (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_green_light";
                    (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                }
                else
                {
                    (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_gold";
                    (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_gold";
                    (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_gold_light";
                    (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                }

                foreach (ViewControl Control in Controls.Values)
                {
                    if (Control.ID.Contains("Dot"))
                    {
                        (this[Control.ID] as ViewImage).Image = "MapAtlas1,dot_white";
                        (this[Control.ID] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                    }
                }

                // Counts the unlocked classes so the arc can be centred before any star is placed.
                int UnlockedClasses = 0;
                foreach (var Key in ClassManager.Class.Keys)
                {
                    if (ClassManager.IsClassUnlocked(Key))
                    {
                        UnlockedClasses++;
                    }
                }

                // With n unlocked classes the first star sits at -90 + 15(n-1) and each one after
                // steps -30. For n = 3 the stars sit at -60, -90 and -120, so the arc stays even
                // around -90. With n = 0 nothing is placed.
                Angle += (15 * (UnlockedClasses - 1));

                foreach (var Key in ClassManager.Class.Keys)
                {
                    if (ClassManager.IsClassUnlocked(Key))
                    {
                        (this["Label"] as ViewLabel).Text = DungeonFactory.Factory.Dungeons[Dungeon + "_Easy"].Title;
                        if (Rules.WonDungeonWithClass(Dungeon, Key))
                        {
                            // Checked from the highest tier down: savage gives red, hard gives
                            // gold, any other win gives silver.
                            if (Rules.WonDungeonSavageWithClass(Dungeon, Key))
                            {
                                (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_red";
                            }
                            else if (Rules.WonDungeonHardWithClass(Dungeon, Key))
                            {
                                (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_gold";
                            }
                            else
                            {
                                (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_silver";
                            }

                            // The first time a star shows as won, it is made transparent and
                            // revealed 2 s later with a fade and sound. The flag is saved at once,
                            // so the reveal plays only on this enable.
                            if (Rules.GetPrefInt(Dungeon + Key + "_Reveal", 0) == 0)
                            {
                                // Copied to a local so the delayed lambda uses this class's star
                                // name.
                                string StarName = "Star" + Key;
                                (this[StarName] as ViewImage).Sprite.color = new Color(1, 1, 1, 0f);

                                After(2.0f, (() =>
                                {
                                    (this[StarName] as ViewImage).Sprite.color = new Color(1, 1, 1, 1);
                                    iTween.FadeFrom((this[StarName] as ViewImage).Elements["ButtonFace"], 0, 1.0f);
                                    SoundManager.PlaySound("starreveal");
                                }));


                                Rules.SetPrefInt(Dungeon + Key + "_Reveal", 1);
                            }

                            // Added the first time any unlocked class has a win and the chest is
                            // still closed; the ContainsKey check keeps later classes from adding
                            // a second chest.
                            if (Rules.GetPrefInt(Dungeon + "_MegaChest", 0) == 0 && !this["Icon"].Controls.ContainsKey("Chest"))
                            {
                                this["Icon"].AddChild("Chest", new ButtonControl("BaseItemAtlas1,GoldChestClosed", ViewControlAnchor.MidCenter, new Vector3(80, 45, -50), "TapCommand{nopunch}-MegaChest" + Dungeon)).Enable();
                                // Selecting the marker now opens the chest instead of entering the
                                // dungeon.
                                SelectedCommand = "MegaChest" + Dungeon;
                                
                                // Lays out the whole current view, not just this marker, so the
                                // new chest is placed.
                                ViewManager.Manager.CurrentView.InternalLayout();
                            }
                        }
                        else
                        {
                            (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_empty";
                        }

                        // Worked example, Scale 1 and Angle -60: cos 0.5 and sin -0.866 give the
                        // offset (-22.5, -39.0, -2); Angle -90 gives (0, -45, -2).
                        double RadAngle = (Math.PI / 180.0) * Angle;
                        float StarDistance = 45 * Scale;

                        float x = (float)Math.Cos(RadAngle);
                        float y = (float)Math.Sin(RadAngle);
                        this["Star" + Key].Offset = new Vector3(-x * StarDistance, y * StarDistance, -2);

                        // Only unlocked classes use up an arc slot.
                        Angle -= 30;

                    }
                    else
                    {
                        (this["Star" + Key] as ViewImage).Image = "BaseAtlas1,Blank";
                    }
                }
            }
            else
            {
                // Needs the tutorial stage and at least one of: forced unlock, no previous
                // dungeon, or the previous one won. For example, with MinimumTutorial 3 at stage 2
                // the marker stays locked even when forced.
                if (TownController.Instance.TutorialStage >= MinimumTutorial && (bForceUnlock || Previous == null || Rules.WonDungeonOnAnyLevel(Previous)) )
                {
                    // Same styling and star layout as the Woods1 branch above, so a change to one
                    // needs the same change in the other.
                    Unlocked = true;
                    (this["Ring"] as ViewImage).Image = "MapAtlas1,location_white_circle";
                    (this["Ring"] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                    if (!Rules.WonDungeonOnAnyLevel(Dungeon))
                    {
                        (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_red";
                        (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_red";
                        (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_red_light";
                        (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                    }
                    else if (Rules.WonDungeonWithEveryClass(Dungeon))
                    {
                        (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_green";
                        (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_green";
                        (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_green_light";
                        (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                    }
                    else
                    {
                        (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_gold";
                        (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_gold";
                        (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_gold_light";
                        (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                    }

                    foreach (ViewControl Control in Controls.Values)
                    {
                        if (Control.ID.Contains("Dot"))
                        {
                            (this[Control.ID] as ViewImage).Image = "MapAtlas1,dot_white";
                            (this[Control.ID] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                        }
                    }

                    int UnlockedClasses = 0;
                    foreach (var Key in ClassManager.Class.Keys)
                    {
                        if (ClassManager.IsClassUnlocked(Key))
                        {
                            UnlockedClasses++;
                        }
                    }

                    Angle += (15 * (UnlockedClasses - 1));

                    foreach (var Key in ClassManager.Class.Keys)
                    {
                        if (ClassManager.IsClassUnlocked(Key))
                        {
                            (this["Label"] as ViewLabel).Text = DungeonFactory.Factory.Dungeons[Dungeon + "_Easy"].Title;
                            if (Rules.WonDungeonWithClass(Dungeon, Key))
                            {
                                if (Rules.WonDungeonSavageWithClass(Dungeon, Key))
                                {
                                    (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_red";
                                }
                                else if (Rules.WonDungeonHardWithClass(Dungeon, Key))
                                {
                                    (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_gold";
                                }
                                else
                                {
                                    (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_silver";
                                }

                                if (Rules.GetPrefInt(Dungeon + Key + "_Reveal", 0) == 0)
                                {
                                    string StarName = "Star" + Key;
                                    (this[StarName] as ViewImage).Sprite.color = new Color(1, 1, 1, 0f);

                                    After(2.0f, (() =>
                                    {
                                        (this[StarName] as ViewImage).Sprite.color = new Color(1, 1, 1, 1);
                                        iTween.FadeFrom((this[StarName] as ViewImage).Elements["ButtonFace"], 0, 1.0f);
                                        SoundManager.PlaySound("starreveal");
                                    }));


                                    Rules.SetPrefInt(Dungeon + Key + "_Reveal", 1);
                                }

                                if (Rules.GetPrefInt(Dungeon + "_MegaChest", 0) == 0 && !this["Icon"].Controls.ContainsKey("Chest"))
                                {
                                    this["Icon"].AddChild("Chest", new ButtonControl("BaseItemAtlas1,GoldChestClosed", ViewControlAnchor.MidCenter, new Vector3(80, 45, -50), "TapCommand{nopunch}-MegaChest" + Dungeon)).Enable();
                                    SelectedCommand = "MegaChest" + Dungeon;

                                    ViewManager.Manager.CurrentView.InternalLayout();
                                }
                            }
                            else
                            {
                                (this["Star" + Key] as ViewImage).Image = "MapAtlas1,star_empty";
                            }

                            double RadAngle = (Math.PI / 180.0) * Angle;
                            float StarDistance = 45 * Scale;

                            float x = (float)Math.Cos(RadAngle);
                            float y = (float)Math.Sin(RadAngle);
                            this["Star" + Key].Offset = new Vector3(-x * StarDistance, y * StarDistance, -2);

                            Angle -= 30;
                            
                        }
                        else
                        {
                            (this["Star" + Key] as ViewImage).Image = "BaseAtlas1,Blank";
                        }
                    }
                }
                else
                {
                    // Locked: grey ring, icon and dots, blank stars and an empty label.
                    // SelectedCommand still holds the select-dungeon command.
                    Unlocked = false;
                    (this["Ring"] as ViewImage).Image = "MapAtlas1,location_grey_circle"; (this["Ring"] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);
                    (this["Icon"] as ButtonControl).Image = "MapAtlas1,location_grey"; (this["Icon"] as ButtonControl).BaseSprite = "MapAtlas1,location_grey"; (this["Icon"] as ButtonControl).HighlightImage = "MapAtlas1,location_grey_light"; (this["Icon"] as ButtonControl).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale);

                    foreach (ViewControl Control in Controls.Values)
                    {
                        if (Control.ID.Contains("Dot")) { (this[Control.ID] as ViewImage).Image = "MapAtlas1,dot_grey"; (this[Control.ID] as ViewImage).Sprite.ppfScale = new Vector2(0.5f * Scale, 0.5f * Scale); }
                    }

                    foreach (var Key in ClassManager.Class.Keys)
                    {
                        (this["Star" + Key] as ViewImage).Image = "BaseAtlas1,Blank";
                    }
                    (this["Label"] as ViewLabel).Text = string.Empty;
                }
            }

            // Lays out after the offsets and images have changed.
            InternalLayout();
        }
    }
}
