namespace QualeVel
{
    /// <summary>
    /// Ultimate attack mode: while selected, the next bump attack deals triple damage, then the
    /// stamina is paid and the basic attack is selected again.
    /// </summary>
    class ClassThiefAbilityBackstab : BaseMeleeAbility
    {
        public ClassThiefAbilityBackstab()
        {
            bUltimate = true;
        }

        public override string GetName()
        {
            return "Backstab";
        }

        public override string GetID()
        {
            return "UA_T_BS";
        }

        public override string GetCommand()
        {
            return "Backstab";
        }

        public override string GetSprite()
        {
            return "ThiefAbilityAtlas,icon_skill_backstab_highlight";
        }

        public override string GetDescription()
        {
            return "Press icon, then attack an enemy.";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        public override float GetDamageMultiplier(int _Level)
        {
            return 3f;
        }

        public override void AfterBasicAttack(Actor Target, string Direction)
        {
            AdventureController.Controller.Stamina -= GetStaminaCost();
            AdventureController.Controller.SelectDefaultMelee();
        }
    }
}
