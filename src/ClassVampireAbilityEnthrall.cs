using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Holds a visible enemy within range 4 under the player's spell for 6 turns (the Enthralled
    /// effect: it charges nobody and does nothing next to the player). Bosses resist.
    /// </summary>
    class ClassVampireAbilityEnthrall : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Enthrall";
        }

        public override string GetID()
        {
            return "UA_V_En";
        }

        public override string GetCommand()
        {
            return "Enthrall";
        }

        public override string GetSprite()
        {
            return "VampireAbilityAtlas,icon_skill_enthrall_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override int GetRange()
        {
            return 4;
        }

        /// <summary>
        /// A square without a hostile enemy, or with a boss, is refused and the targeting view stays
        /// open.
        /// </summary>
        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                Cell Target = Player.CurrentCell.ParentMap.GetCell(x, y);
                if (Target == null || Target.CombatObject == null || !Target.CombatObject.IsHostile())
                {
                    Refuse("Choose an enemy.");
                    return;
                }
                if (Target.CombatObject.IsBoss())
                {
                    Refuse("It resists your will.");
                    return;
                }
                Target.CombatObject.ApplyEffect(new Enthralled(6));
                Player.PlaySound("Enthrall");
                Finish();
            };
        }
    }
}
