/*
 * Plants pumpkin bomb actors along a chosen direction from the player: one at Level 0 or 1, two at
 * Level 2 and three from Level 3. OnBeforeMove validates the adjacent cell, then walks outward
 * collecting target cells with random gaps. It then charges stamina, ends the turn and plays the
 * throw animation immediately, while the bombs themselves are created 0.2 seconds later.
 * GetDamageMultiplier maps a level to a multiplier, with -1 meaning the current Level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    class ClassFarmerPumpkinBomb : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Pumpkin Bomb";
        }

        public override string GetID()
        {
            return "UA_F_Pum";
        }

        public override string GetSprite()
        {
            return "FarmerAbilityAtlas,icon_skill_pumpkin_bomb_highlight";
        }

        public override string GetCommand()
        {
            return "PumpkinBomb";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override string GetDescription()
        {
            return "Press icon to use, then press arrow to choose direction.";
        }

        /// <summary>
        /// By level, 0 or 1 gives 1, 2 gives 1.1, 3 and 4 give 1.2 and 5 gives 1.3. Any other
        /// value, including negatives below -1 and anything above 5, falls back to 1, and -1
        /// recurses once with the current Level.
        /// </summary>
        public override float GetDamageMultiplier(int _Level)
        {
            if (_Level == -1)
            {
                return GetDamageMultiplier(Level);
            }
            if (_Level <= 1)
            {
                return 1f;
            }
            else if (_Level == 2)
            {
                return 1.1f;
            }
            else if (_Level == 3)
            {
                return 1.2f;
            }
            else if (_Level == 4)
            {
                return 1.2f;
            }
            else if (_Level == 5)
            {
                return 1.3f;
            }
            return 1f;
        }

        public override string[] GetLevelTextLines()
        {
            return new string[] {
				"Plant a bomb in an adjacent space that explodes when an enemy steps on it.",
				"Plant an extra bomb nearby.",
				"Plant two extra bombs nearby.",
			};
        }

        public override string GetLevelText()
        {
            if (Level <= 0)
            {
                return "Plants a pumpkin in a chosen direction that explodes when an enemy steps on it. Deals damage in a 3x3 area.";
            }
            else if (Level == 1)
            {
                return "Plants a pumpkin in a chosen direction that explodes when an enemy steps on it. Deals damage in a 3x3 area.\n\n" +
                        "Next level:\n" +
                        "Plants 2 bombs.";
            }
            else if (Level == 2)
            {
                return "Plants 2 pumpkins in a chosen direction that explodes when an enemy steps on it. Deals damage in a 3x3 area.\n\n" +
                        "Next level:\n" +
                        "Plant 3 bombs.";
            }
            else if (Level >= 3)
            {
                return "Plants 3 pumpkins in a chosen direction that explodes when an enemy steps on it. Deals damage in a 3x3 area.";
            }

            return "Plants a pumpkin in a chosen direction that explodes when an enemy steps on it. Deals 1.3x base damage in a 5x5 area.";
        }

        public override bool OnBeforeMove(string Direction)
        {
            // Does nothing once the player has acted this turn or lacks the stamina; both cases
            // return false without a message.
            if (!Player.pPhysics.bActed)
            {
                if (AdventureController.Controller.Stamina >= GetStaminaCost())
                {

                    Cell StartCell = Player.CurrentCell.GetCellFromDirection(Direction);
                    // The adjacent cell must exist, be walkable and hold no bomb, otherwise the
                    // use fails before any stamina is spent.
                    if (StartCell == null || StartCell.HasActor("PumpkinBomb") || !StartCell.IsWalkable())
                    {
                        ViewEffects.FloatingBannerText("There's something blocking the way.");
                        SoundManager.PlaySound("AbilityFail");
                        return false;
                    }
                    // The walk restarts at the player's cell, so CellsToSkip = 1 skips it and the
                    // first candidate is the adjacent cell.
                    StartCell = Player.CurrentCell;
                    int BombsLeft = 1;
                    if (Level >= 2)
                    {
                        BombsLeft++;
                    }
                    if (Level >= 3)
                    {
                        BombsLeft++;
                    }

                    // Records whether at least one cell was chosen, and that alone decides whether
                    // stamina and the turn are spent.
                    bool bAnim = false;
                    List<Cell> Cells = new List<Cell>();
                    int CellsToSkip = 1;
                    int Range = 0;
                    // Each bomb after the first is placed 2 or 3 cells past the last (CellsToSkip
                    // resets to 1 or 2, then counts down), skipping cells that already hold a bomb.
                    while (BombsLeft > 0)
                    {
                        if (StartCell == null)
                        {
                            break;
                        }
                        Cell Next = StartCell.GetCellFromDirection(Direction);
                        // The map edge ends the walk with whatever was collected, possibly
                        // nothing. Example: if the adjacent cell is on the edge, the second pass
                        // finds no next cell, so no bomb is planted and nothing is charged.
                        if (Next == null)
                        {
                            break;
                        }
                        // A non-walkable next cell puts a bomb on the current cell regardless of
                        // the skip count and ends the walk. Example: a wall two cells out puts the
                        // only bomb on the adjacent cell.
                        if (!Next.IsWalkable())
                        {
                            Cells.Add(StartCell);
                            bAnim = true;
                            break;
                        }
                        if (CellsToSkip <= 0)
                        {
                            // A cell already holding a bomb is passed without resetting the skip,
                            // so the next free cell is taken.
                            if (!StartCell.HasActor("PumpkinBomb"))
                            {
                                BombsLeft--;
                                Cells.Add(StartCell);
                                bAnim = true;
                                CellsToSkip = Rules.Random(1, 2);
                            }
                        }
                        else
                        {
                            CellsToSkip--;
                        }
                        StartCell = Next;
                        Range++;
                    }
                    if (bAnim)
                    {
                        Player.pPhysics.bActed = true;
                        AdventureController.Controller.Stamina -= GetStaminaCost();
                        // Bombs are added after 0.2 seconds, while the throw animation plays, and
                        // each new actor gets a Placed event.
                        Player.After(0.2f, delegate()
                        {
                            foreach (Cell C in Cells)
                            {
                                C.AddActor("PumpkinBomb").FireEvent("Placed");
                            }
                            Player.PlaySound("poof");
                            AdventureController.Controller.SelectDefaultMelee();
                        });
                        Player.pPhysics.Skeleton.PlaySpriterAnimation("blockhead/throw2", null);
                    }
                }
                return false;

            }
            return false;
        }

    }
}
