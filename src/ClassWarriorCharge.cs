using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Charges up to 6 cells in a chosen direction at the first visible enemy, stopping next to
    /// it and attacking with +2 damage.
    /// </summary>
    class ClassWarriorCharge : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Charge";
        }

        public override string GetID()
        {
            return "UA_W_CH";
        }

        public override string GetCommand()
        {
            return "Charge";
        }

        public override string GetSprite()
        {
            return "WarriorAbilityAtlas,icon_skill_charge_highlight";
        }

        public override int GetStaminaCost()
        {
            return 1;
        }

        public override int GetDamageModifier()
        {
            return 2;
        }

        public int GetRange()
        {
            return 6;
        }

        /// <summary>
        /// The run is over free walkable cells only; with no enemy at its end nothing is spent.
        /// </summary>
        public override bool OnBeforeMove(string Direction)
        {
            if (!IsSelected || AdventureController.Controller.Stamina < GetStaminaCost())
            {
                return false;
            }
            Cell Stop = Player.CurrentCell;
            Actor Enemy = null;
            for (int i = 0; i < GetRange(); i++)
            {
                Cell Next = Stop.GetCellFromDirection(Direction);
                if (Next == null)
                {
                    break;
                }
                if (Next.CombatObject != null && Next.Visible)
                {
                    Enemy = Next.CombatObject;
                    break;
                }
                if (!Next.IsWalkable())
                {
                    break;
                }
                Stop = Next;
            }
            if (Enemy == null)
            {
                Refuse("There's no enemy in that direction.");
                return false;
            }
            AdventureController.Controller.Stamina -= GetStaminaCost();
            if (Stop != Player.CurrentCell)
            {
                Stop.AddActor(Player);
                Player.pPhysics.HurryWalkSpeed = 1500;
            }
            Player.PlaySound("Charge");
            // The blow lands once the run is over.
            Player.After(0.2f, delegate()
            {
                Player.pPhysics.AttackActor(this, Enemy, GetDamageModifier(), "*Animation_Melee", string.Empty, 0);
            });
            return EndMove();
        }
    }
}
