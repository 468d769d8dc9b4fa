namespace QualeVel
{
    /// <summary>
    /// Attack mode: while selected, a bump attack on an enemy hits every combatant around the
    /// player. The sweep itself is done by ActorPhysics through the "Cleave" command.
    /// </summary>
    class ClassWarriorActivatedCleave : BaseMeleeAbility
    {
        public override string GetName()
        {
            return "Cleave";
        }

        public override string GetID()
        {
            return "UA_W_Clv";
        }

        public override string GetCommand()
        {
            return "Cleave";
        }

        public override string GetSprite()
        {
            return "WarriorAbilityAtlas,icon_skill_cleave_highlight";
        }

        public override string GetDescription()
        {
            return "Press icon, then attack an enemy.";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }
    }
}
