using QualeVel.Parts;

namespace QualeVel
{
    /// <summary>
    /// Ultimate attack mode: while selected, the next bump attack kills an enemy that is not a
    /// boss outright (a boss takes triple damage), then the stamina is paid and the basic attack
    /// is selected again.
    /// </summary>
    class ClassVampireAbilityDecapitate : BaseMeleeAbility
    {
        Actor Victim;

        public ClassVampireAbilityDecapitate()
        {
            bUltimate = true;
        }

        public override string GetName()
        {
            return "Decapitate";
        }

        public override string GetID()
        {
            return "UA_V_Dec";
        }

        public override string GetCommand()
        {
            return "Decapitate";
        }

        public override string GetSprite()
        {
            return "VampireAbilityAtlas,icon_skill_decapitate_highlight";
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

        /// <summary>
        /// Against a non-boss victim both ends of the range are its whole health (stone health
        /// included).
        /// </summary>
        public override int GetLowerDamage()
        {
            if (Victim != null && !Victim.IsBoss())
            {
                return Victim.GetPart<Combat>()._Health + Victim.GetPart<Combat>()._StoneHealth;
            }
            return base.GetLowerDamage();
        }

        public override int GetUpperDamage()
        {
            return System.Math.Max(GetLowerDamage(), base.GetUpperDamage());
        }

        public override void BeforeBasicAttack(Actor Target, string Direction)
        {
            Victim = Target;
        }

        public override void AfterBasicAttack(Actor Target, string Direction)
        {
            AdventureController.Controller.Stamina -= GetStaminaCost();
            AdventureController.Controller.SelectDefaultMelee();
        }
    }
}
