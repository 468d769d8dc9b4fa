/*
 * Fires a missile at one combatant. The AtEnemy-wrapped callback throws the missile sprite at the
 * chosen cell's combatant and plays the staff animation and sound. It then attacks with the Magic
 * type and calls Finish.
 */
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// A missile at one visible enemy within range 6.
    /// </summary>
    class ClassWizardMagicMissile : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Magic Missile";
        }

        public override string GetID()
        {
            return "UA_WZ_MM";
        }

        public override string GetCommand()
        {
            return "MagicMissile";
        }

        public override string GetSprite()
        {
            return "WizardAbilityAtlas,icon_skill_magic_missile_highlight";
        }

        public override int GetStaminaCost()
        {
            return 1;
        }

        public override int GetRange()
        {
            return 6;
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return AtEnemy(delegate(Cell Target)
            {
                Actor Enemy = Target.CombatObject;
                ThrowAt("AdventureUIAtlas1,magic_missile", Enemy);
                Player.PlaySpriterAnimation("blockhead/staff_attack");
                Player.PlaySound("Blast1");
                // The attack lands at once, right after ThrowAt, with no delay for the missile;
                // the damage modifier is 0.
                Player.pPhysics.AttackActor(this, Enemy, 0, null, "Magic", 0);
                Finish();
            });
        }
    }
}
