/*
 * Ultimate targeted ability with a stamina cost of 3 and a range of 8. Its handler, run only on an
 * enemy square, pathfinds from the player to that enemy and plays the arrow animation along each
 * step. It then attacks, once each, every enemy passed on the way plus the target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Ultimate: a magic arrow flies to a chosen enemy along a path that bends towards other
    /// enemies (FindPath.MagicArrow), hitting each one it passes once.
    /// </summary>
    class ClassArcherAbilityMagicArrow : BaseTargetedAbility
    {
        public ClassArcherAbilityMagicArrow()
        {
            bUltimate = true;
        }

        public override string GetName()
        {
            return "Magic Arrow";
        }

        public override string GetID()
        {
            return "UA_A_MA";
        }

        public override string GetCommand()
        {
            return "MagicArrow";
        }

        public override string GetSprite()
        {
            return "ArcherAbilityAtlas,icon_skill_magic_arrow_highlight";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        public override int GetRange()
        {
            return 8;
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return AtEnemy(delegate(Cell Target)
            {
                FindPath Path = new FindPath();
                Path.PerformPathfind2(Player.CurrentCell.ParentMap, Player.CurrentCell.x, Player.CurrentCell.y, Target.x, Target.y, FindPath.MagicArrow, false);
                List<Actor> Hit = new List<Actor>();
                Cell C = Player.CurrentCell;
                float Dly = 0;
                foreach (string D in Path.Directions)
                {
                    C = C.GetCellFromDirection(D);
                    // A step that leads off the map ends the walk early, but the enemies found so
                    // far are still attacked.
                    if (C == null)
                    {
                        break;
                    }
                    C.PlayOneoffAnimation("spells/magic_arrow", Dly, new Vector3(0, 0, -50));
                    // Each cell's animation starts 0.05 after the previous one, so the third cell
                    // plays at 0.1.
                    Dly += 0.05f;
                    AddEnemy(Hit, C);
                }
                // The target is added even if the path never reached it, and the check keeps it to
                // a single hit.
                if (!Hit.Contains(Target.CombatObject))
                {
                    Hit.Add(Target.CombatObject);
                }
                Player.PlaySound("Bow");
                AttackAll(Hit, "Magic");
                Finish();
            });
        }
    }
}
