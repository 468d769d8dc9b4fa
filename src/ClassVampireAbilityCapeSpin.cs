using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// A spin of the cape that strikes each enemy in the four cells next to the player and
    /// throws it one cell back where there is room.
    /// </summary>
    class ClassVampireAbilityCapeSpin : BaseActivatedAbility
    {
        public override string GetName()
        {
            return "Cape Spin";
        }

        public override string GetID()
        {
            return "UA_V_CS";
        }

        public override string GetCommand()
        {
            return "CapeSpin";
        }

        public override string GetSprite()
        {
            return "VampireAbilityAtlas,icon_skill_cape_spin_highlight";
        }

        public override int GetStaminaCost()
        {
            return 1;
        }

        public override bool OnActivated()
        {
            Player.PlaySpriterAnimation("whirlwind/whirlwind");
            Player.PlaySound("Cape");
            foreach (string D in Rules.OrdinalDirections)
            {
                Cell C = Player.CurrentCell.GetCellFromDirection(D);
                if (C != null && C.CombatObject != null && !C.CombatObject.IsPlayer())
                {
                    Actor Enemy = C.CombatObject;
                    Player.pPhysics.AttackActor(this, Enemy, 0, null, string.Empty, 0);
                    if (!Enemy.Dead && !Enemy.bDestroyed && !Enemy.IsBoss())
                    {
                        Enemy.Push(D);
                    }
                }
            }
            Spend();
            return false;
        }
    }
}
