/*
 * Melee ability that costs 1 stamina and adds a damage modifier of 2 only while it is the selected
 * ability, contributing 0 otherwise.
 */
using UnityEngine;

namespace QualeVel
{
    class ClassFarmerAbilityPoke : BaseMeleeAbility
    {
        public override string GetName()
        {
            return "Pitchfork Poke";
        }

        public override string GetCommand()
        {
            return "PitchforkPoke";
        }

        public override string GetSprite()
        {
            return "FarmerAbilityAtlas,icon_skill_pitchfork_double_highlight";
        }


        public override BaseAdventuringAbilityType GetAbilityType()
        {
            return BaseAdventuringAbilityType.Melee;
        }

        /// <summary>
        /// Checking IsSelected keeps the bonus off attacks made while another ability is chosen.
        /// </summary>
        public override int GetDamageModifier()
        {
            if (IsSelected)
            {
                return 2;
            }
            return 0;
        }

        public override int GetStaminaCost()
        {
            return 1;
        }
    }
}
