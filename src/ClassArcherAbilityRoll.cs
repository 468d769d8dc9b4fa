using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Rolls up to two cells in a chosen direction, over free walkable ground only.
    /// </summary>
    class ClassArcherAbilityRoll : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Roll";
        }

        public override string GetID()
        {
            return "UA_A_Rol";
        }

        public override string GetCommand()
        {
            return "ArcherRoll";
        }

        public override string GetSprite()
        {
            return "ArcherAbilityAtlas,icon_skill_roll_highlight";
        }

        public override int GetStaminaCost()
        {
            return 1;
        }

        public override bool OnBeforeMove(string Direction)
        {
            if (!IsSelected || AdventureController.Controller.Stamina < GetStaminaCost())
            {
                return false;
            }
            // The roll stops before the first cell that is off the map, unwalkable or occupied.
            Cell Dest = null;
            Cell Next = Player.CurrentCell;
            for (int i = 0; i < 2; i++)
            {
                Next = Next.GetCellFromDirection(Direction);
                if (Next == null || !Next.IsWalkable() || !Next.IsEmpty())
                {
                    break;
                }
                Dest = Next;
            }
            if (Dest == null)
            {
                Refuse("There's something blocking the way.");
                return false;
            }
            return DashTo(Dest);
        }
    }
}
