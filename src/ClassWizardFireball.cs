/*
 * Fireball is a targeted ultimate with a square shape. Its callback reads the area from the view's
 * SelectedSquares and sets each existing cell alight, collecting enemies through AddEnemy. It then
 * attacks the whole list once with the Fire type before calling Finish.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Ultimate: a fireball that bursts on a square of radius 1 within range 7, setting the
    /// squares alight and hitting every enemy in them.
    /// </summary>
    class ClassWizardFireball : BaseTargetedAbility
    {
        /// <summary>
        /// bUltimate is set at construction, so every instance is an ultimate.
        /// </summary>
        public ClassWizardFireball()
        {
            bUltimate = true;
        }

        public override string GetName()
        {
            return "Fireball";
        }

        public override string GetID()
        {
            return "UA_WZ_FB";
        }

        public override string GetCommand()
        {
            return "Fireball";
        }

        public override string GetSprite()
        {
            return "WizardAbilityAtlas,icon_skill_fireball_highlight";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        /// <summary>
        /// Radius 1 on a square gives a 3x3 area: centred on (5,5) it covers x and y from 4 to 6,
        /// nine cells.
        /// </summary>
        public override int GetRadius()
        {
            return 1;
        }

        public override int GetRange()
        {
            return 7;
        }

        public override TargetedAbilityShape GetShape()
        {
            return TargetedAbilityShape.Square;
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                // Targets are gathered over all squares first, so the attacks run in one pass
                // after every square has been lit.
                List<Actor> Hit = new List<Actor>();
                // The x and y passed in are not used; the area comes from the static
                // SelectedSquares list.
                foreach (Vector2i V in ViewTargetedAbility.SelectedSquares)
                {
                    Cell C = Player.CurrentCell.ParentMap.GetCell(V.x, V.y);
                    // Squares off the map return null and are skipped.
                    if (C == null)
                    {
                        continue;
                    }
                    C.Flames();
                    AddEnemy(Hit, C);
                }
                Player.PlaySpriterAnimation("blockhead/staff_attack");
                Player.PlaySound("Blast1");
                AttackAll(Hit, "Fire");
                Finish();
            };
        }
    }
}
