using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// The player hides for 8 turns (the Hidden effect): monsters lose track of a hidden player.
    /// Hiding again adds the turns to the running effect.
    /// </summary>
    class ClassThiefAbilityHideInShadows : BaseActivatedAbility
    {
        public override string GetName()
        {
            return "Hide in Shadows";
        }

        public override string GetID()
        {
            return "UA_T_Hid";
        }

        public override string GetCommand()
        {
            return "HideInShadows";
        }

        public override string GetSprite()
        {
            return "ThiefAbilityAtlas,icon_skill_hide_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override bool OnActivated()
        {
            ApplyOrExtend("Hidden", new QualeVel.Effects.Hidden(8));
            Player.CurrentCell.PlayOneoffAnimation("blockhead/smoke_puff", 0f, new Vector3(0, -24, -100));
            Player.PlaySound("poof");
            Spend();
            return false;
        }
    }
}
