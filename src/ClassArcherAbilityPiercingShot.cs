/*
 * Line-shaped targeted shot with a stamina cost of 2 and a range of 7. On selection it attacks
 * each distinct enemy in the squares marked by the targeting view, dealing arrow damage. It then
 * pays the cost and closes the view.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Line shot of range 7 that goes through every enemy on the line, up to the first wall.
    /// </summary>
    class ClassArcherAbilityPiercingShot : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Piercing Shot";
        }

        public override string GetID()
        {
            return "UA_A_PS";
        }

        public override string GetCommand()
        {
            return "PiercingShot";
        }

        public override string GetSprite()
        {
            return "ArcherAbilityAtlas,icon_skill_piercing_shot_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override int GetRange()
        {
            return 7;
        }

        public override TargetedAbilityShape GetShape()
        {
            return TargetedAbilityShape.Line;
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                // The chosen x and y are ignored, and the targets come only from
                // ViewTargetedAbility.SelectedSquares.
                List<Actor> Hit = new List<Actor>();
                foreach (Vector2i V in ViewTargetedAbility.SelectedSquares)
                {
                    AddEnemy(Hit, Player.CurrentCell.ParentMap.GetCell(V.x, V.y));
                }
                Player.PlaySound("Bow");
                AttackAll(Hit, "arrow");
                // A line with no enemies is not refused, unlike AtEnemy handlers: Finish still
                // pays 2 stamina and ends the move.
                Finish();
            };
        }
    }
}
