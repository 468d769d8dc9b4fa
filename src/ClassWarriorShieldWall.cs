using UnityEngine;
using QualeVel.Parts;

namespace QualeVel
{
    /// <summary>
    /// Raises a shield wall for 3 turns (the Shielded effect): the player takes no damage while it
    /// lasts.
    /// </summary>
    class ClassWarriorShieldWall : BaseActivatedAbility
    {
        public override string GetName()
        {
            return "Shield Wall";
        }

        public override string GetID()
        {
            return "UA_W_SW";
        }

        public override string GetCommand()
        {
            return "ShieldWall";
        }

        public override string GetSprite()
        {
            return "WarriorAbilityAtlas,icon_skill_shield_wall_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        /// <summary>
        /// A wall already up gets 3 more turns.
        /// </summary>
        public override bool OnActivated()
        {
            ApplyOrExtend("Shielded", new Shielded(3));
            Player.PlaySound("ShieldWall");
            Spend();
            return false;
        }
    }
}
