using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Ultimate: a whirling spin that strikes every enemy in the eight surrounding cells twice.
    /// </summary>
    class ClassWarriorDervish : BaseActivatedAbility
    {
        public ClassWarriorDervish()
        {
            bUltimate = true;
        }

        public override string GetName()
        {
            return "Dervish";
        }

        public override string GetID()
        {
            return "UA_W_Der";
        }

        public override string GetCommand()
        {
            return "Dervish";
        }

        public override string GetSprite()
        {
            return "WarriorAbilityAtlas,icon_skill_dervish_highlight";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        public override bool OnActivated()
        {
            List<Actor> Hit = new List<Actor>();
            foreach (Cell C in Player.CurrentCell.GetFullAdjacentCells())
            {
                AddEnemy(Hit, C);
            }
            Player.PlaySpriterAnimation("whirlwind/whirlwind");
            Player.PlaySound("cleave");
            // The second blow is skipped for enemies the first one killed (AttackActor ignores the
            // dead).
            for (int i = 0; i < 2; i++)
            {
                AttackAll(Hit, string.Empty);
            }
            Spend();
            return false;
        }
    }
}
