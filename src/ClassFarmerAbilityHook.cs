/*
 * Throws pitchforks from the player's cell along one or more grid directions and attacks the first
 * visible occupant found on each line. With the grappling part, it can also pull the player toward
 * a blocker. OnBeforeMove does all the work once the ability is selected. It picks directions from
 * Level and parts, scans each line, spends stamina once, and spawns Throw sprites (with
 * RopeObject2Object lines) for hits and plain forks for misses. Attacks are scheduled 0.2 seconds
 * later. The grapple move is scheduled at 0.5 seconds, so the attack callback runs while the
 * player still stands in the start cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    class ClassFarmerAbilityHook : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Pitch Fork";
        }

        public override string GetDescription()
        {
            return "Press icon to use, then press arrow to choose direction.";
        }

        public override string GetID()
        {
            return "UA_F_Hok";
        }

        public override string GetCommand()
        {
            return "FarmerHook";
        }

        public override string GetSprite()
        {
            return "FarmerAbilityAtlas,icon_skill_pull_highlight";
        }
        public override int GetDamageModifier()
        {
            return 0;
        }
        public override int GetStaminaCost()
        {
            return 1;
        }
        public override float GetDamageMultiplier(int _Level)
        {
            return 1f;
        }
        /// <summary>
        /// GetLevelText does not read this array; it builds its own strings from Level.
        /// </summary>
        public override string[] GetLevelTextLines()
        {
            return new string[] {
				"Hurl a pitchfork in a direction at an enemy.",
				"Hurl an extra pitchfork backwards.",
                "Hurl a pitchfork in each direction."
			};
        }

        public override string GetLevelText()
        {
            if (Level <= 0)
            {
                return "Hurls a pitchfork in a chosen direction, hitting the first enemy.";
            }
            else if (Level == 1)
            {
                return "Hurls a pitchfork in a chosen direction, hitting the first enemy.\n\n" +
                        "Next level:\n" +
                        "Also hurls a pitchfork backwards..";
            }
            else if (Level == 2)
            {
                return "Hurls a pitchfork in two directions. \n\n" +
                        "Next level:\n" +
						"Hurls a pitchfork in four directions.";
			}
            else if (Level >= 3)
            {
                return "Hurls a pitchfork in four directions.";
            }

			return "Hurls a pitchfork in a chosen direction, hitting the first enemy. Deals 1x base damage.";
        }

        /// <summary>
        /// Read by the line scan in OnBeforeMove, which subtracts one before counting, so a value
        /// of 7 lets it inspect six cells.
        /// </summary>
        public int GetRange()
        {
            return 7;
        }

        /// <summary>
        /// Returns false on every path, including after a successful throw. The effects come
        /// through stamina, Player.pPhysics.bActed, spawned sprites and timed callbacks, and
        /// nothing happens unless the ability is selected.
        /// </summary>
        public override bool OnBeforeMove(string Dir)
        {
            if (IsSelected)
            {
                // Checked up front so an unaffordable use throws nothing; the cost itself is only
                // taken later, once a hit or a grapple actually happens.
                if (AdventureController.Controller.Stamina < GetStaminaCost())
                {
                    return false;
                }
                string[] Dirs = { Dir };
                // Directions build up by level: Level 2 adds Rules.GetOppositeDirection of the
                // chosen direction, and Level 3 or the WeaponmodManyheads part replaces the whole
                // set with Rules.OrdinalDirections.
                if (Level >= 2)
                {
                    Dirs = new string[] {Dir, Rules.GetOppositeDirection(Dir)};
                }
                if (Level >= 3)
                {
                    Dirs = Rules.OrdinalDirections;
                }
                if (Player.HasPart("WeaponmodManyheads"))
                {
                    Dirs = Rules.OrdinalDirections;
                }
                // Mutable copy of the direction set. Directions that land a hit are removed, and
                // whatever is left later gets a decorative fork thrown at the first solid cell.
                List<string> DirList = new List<string>(Dirs);
                // With no current cell the whole throw is skipped and the method falls through to
                // the closing sound and melee reselect, spending no stamina.
                if (Player.CurrentCell != null)
                {
                    Player.FireEvent("BeforeAbilityHook");
                    Cell StartCell = Player.CurrentCell;
                    List<Actor> Enemies = new List<Actor>();
                    // Guards the stamina charge so several hits in one use still cost
                    // GetStaminaCost only once.
                    bool bDidAThing = false;
                    for (int i = 0; i < Dirs.Length; i++)
                    {
                        
                        // The scan starts on the neighbouring cell, never the player's own.
                        Cell LineCell = Player.CurrentCell.GetCellFromDirection(Dirs[i]);
                        Cell StartLineCell = LineCell;
                        // Range is decremented at the top of each pass, so starting from 6 the
                        // loop inspects at most the cells 1 through 6 away. An occluding cell
                        // stops the line before its occupant is considered.
                        int Range = GetRange()-1;
                        while (LineCell != null && Range > 0)
                        {
                            Range--;
                            if (LineCell.IsOccluding())
                            {
                                break;
                            }
                            // Only a visible occupant counts; an invisible one is passed over and
                            // the scan keeps going beyond it.
                            if (LineCell.CombatObject != null && LineCell.Visible)
                            {
                                if (!bDidAThing)
                                {
                                    AdventureController.Controller.Stamina -= GetStaminaCost();
                                }
                                bDidAThing = true;
                                Actor Enemy = LineCell.CombatObject;
                                Enemies.Add(Enemy);
                                string ForkImage = "BaseItemAtlas1,pitchfork_wood";
                                // Uses the player's remapped pitchfork sprite when the skeleton
                                // has one, otherwise the default wooden fork.
                                if (Player.pPhysics.Skeleton.ImageRemap.ContainsKey("blockhead_weapons_pitchfork"))
                                {
                                    ForkImage = Player.pPhysics.Skeleton.ImageRemap["blockhead_weapons_pitchfork"].FullSpritePath;
                                }
                                GameObject Fork = SpriteManager.Instance.CreateSprite(ForkImage);
                                Throw ForkThrow = Fork.AddComponent<Throw>();
                                // The -500 z offset matches the one Throw adds to its target, so
                                // start and end share one depth.
                                ForkThrow.P1 = StartCell.Center + new Vector3(0, 0, -500);
                                ForkThrow.P2 = Enemy;
                                // Called once by hand so the sprite is positioned immediately
                                // rather than waiting for the engine's first Update.
                                ForkThrow.Update();
                                ForkThrow.name = "!Throw";
                                if (Player.HasPart("WeaponmodGrapplingFork"))
                                {
                                    GameObject RopeObject = new GameObject();
                                    RopeObject2Object Rope = RopeObject.AddComponent<RopeObject2Object>();
                                    Rope.GO1 = Fork;
                                    Rope.P2 = Player;
                                }
                                Player.PlaySpriterAnimation("whirlwind/whirlwind");
                                Player.PlaySound("Hook_Pitchfork_3.L");
                                // The turn counts as used as soon as one hit lands.
                                Player.pPhysics.bActed = true;
                                AdventureController.Controller.SelectDefaultMelee();
                                // Removing the hit direction keeps it out of the miss-fork pass
                                // below.
                                DirList.Remove(Dirs[i]);
                                // The tutorial sheep returns at once. Stamina is already spent and
                                // the fork already flying, but no attack is scheduled and later
                                // directions are not scanned.
                                if (Enemy.Blueprint == "TutorialSheep")
                                {
                                    ViewManager.Manager.ShowChat("Tutorial_SheepHook");
                                    return false;
                                }
                                // Only the first occupant on a line is taken.
                                break;
                            }
                            LineCell = LineCell.GetCellFromDirection(Dirs[i]);
                        }
                    }
                    bool Grapple = false;
                    bool GrappleFork = false;
                    // The grapple walk looks only along the chosen Dir, not along the extra
                    // directions.
                    if (Player.HasPart("WeaponmodGrapplingFork"))
                    {
                        GrappleFork = true;
                        bool GrappleFailed = false;
                        Cell HookCell = Player.CurrentCell;
                        // Steps up to seven cells, and HookCell ends on the last free cell before
                        // the first one that is missing, not walkable or not empty. Example: a
                        // wall three cells away leaves HookCell on the cell two away with
                        // GrappleFailed true, so the player is pulled there.
                        for (int i = 7; HookCell != null && i > 0; i--)
                        {
                            Cell LineCell2 = HookCell.GetCellFromDirection(Dir);
                            if (LineCell2 == null)
                            {
                                GrappleFailed = true;
                                break;
                            }
                            if (!LineCell2.IsWalkable())
                            {
                                GrappleFailed = true;
                                break;
                            }
                            if (!LineCell2.IsEmpty())
                            {
                                GrappleFailed = true;
                                break;
                            }
                            HookCell = LineCell2;
                        }
                        // A pull needs a blocker and at least one free step; a blocker directly
                        // adjacent leaves HookCell on the player's cell and nothing moves.
                        if (GrappleFailed && HookCell != null && HookCell != Player.CurrentCell)
                        {
                            if (!bDidAThing)
                            {
                                AdventureController.Controller.Stamina -= GetStaminaCost();
                            }
                            Cell NewCell = HookCell;
                            // NewCell captures the destination for the delayed move, which lands
                            // half a second after the throw.
                            Player.After(0.5f, delegate()
                            {
                                NewCell.AddActor(Player);
                                Player.pPhysics.HurryWalkSpeed = 1500;
                            });

                            Player.pPhysics.bActed = true;
                            Grapple = true;
                        }
                        // Seven clear cells and no hit means nothing to hook or grapple, so the
                        // use fails; stamina has not been charged on this path.
                        if (!GrappleFailed && Enemies.Count == 0)
                        {
                            ViewEffects.FloatingBannerText("Nothing is close enough to grapple.");
                            SoundManager.PlaySound("AbilityFail");
                            return false;
                        }
                    }
                    // Each missed direction gets a visual-only fork thrown at the first solid cell
                    // up to 8 away, and only when something was hit or pulled.
                    if (Enemies.Count > 0 || Grapple)
                    {
                        foreach (string Dir2 in DirList)
                        {
                            string ForkImage = "BaseItemAtlas1,pitchfork_wood";
                            if (Player.pPhysics.Skeleton.ImageRemap.ContainsKey("blockhead_weapons_pitchfork"))
                            {
                                ForkImage = Player.pPhysics.Skeleton.ImageRemap["blockhead_weapons_pitchfork"].FullSpritePath;
                            }
                            GameObject Fork = SpriteManager.Instance.CreateSprite(ForkImage);
                            Throw ForkThrow = Fork.AddComponent<Throw>();
                            ForkThrow.P1 = StartCell.Center + new Vector3(0, 0, -500);
                            ForkThrow.P2 = null;
                            ForkThrow.C2 = StartCell.GetSolidCellFromDirection(Dir2, 8);
                            ForkThrow.Update();
                            ForkThrow.name = "!Throw";
                            // The rope goes on the chosen direction's fork only when that
                            // direction missed, since a hit there already got its rope above.
                            if (GrappleFork && Dir2 == Dir)
                            {
                                GameObject RopeObject = new GameObject();
                                RopeObject2Object Rope = RopeObject.AddComponent<RopeObject2Object>();
                                Rope.GO1 = Fork;
                                Rope.P2 = Player;
                            }
                        }
                    }
                    if (Enemies.Count > 0)
                    {
                        // The 0.2 second delay lets the forks fly before damage. Each enemy's
                        // direction is recomputed from its cell at that moment for the weapon-mod
                        // trigger events, and each one still alive after them takes one hook
                        // attack with modifier 0.
                        Player.After(0.2f, delegate()
                        {
                            foreach (Actor Enemy in Enemies)
                            {
                                string D = Player.CurrentCell.GetDirectionFromCell(Enemy.CurrentCell);
                                DirList.Remove(D);
                                Player.FireEvent(new ActorEvent("GenericWeaponTrigger", "Target", Enemy, "Cell", Enemy.CurrentCell));
                                Player.FireEvent(new ActorEvent("FreezingWeaponTrigger", "Target", Enemy, "Direction", D));
                                Player.FireEvent(new ActorEvent("FlamingWeaponTrigger", "Direction", D, "Cell", Enemy.CurrentCell));
                                if (!Enemy.Dead && !Enemy.bDestroyed)
                                {
                                    ViewEffects.Murder(Enemy, true);
                                    Player.pPhysics.AttackActor(this, Enemy, 0, null, "hook", 0);
                                }
                            }
                        });
                    }
                    else
                    {
                        // With the grappling part, a use that neither hits nor pulls skips this
                        // failure message and reaches the closing sound below.
                        if (!Player.HasPart("WeaponmodGrapplingFork"))
                        {
                            ViewEffects.FloatingBannerText("There's no enemy in that direction.");
                            SoundManager.PlaySound("AbilityFail");
                            return false;
                        }
                    }

                    
                }
                // Reached after a hit, a pull, or a grappling use that did neither, and each of
                // them reselects default melee.
                Player.PlaySound("leaves");
                AdventureController.Controller.SelectDefaultMelee();
                return false;
            }
            return false;
        }
    }
}
