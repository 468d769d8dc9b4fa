/*
 * Moves the player past the combatant directly next to them in the chosen direction. The player
 * lands two cells away, but only if that combatant exists and the cell beyond it is free and
 * walkable. Refusals spend nothing.
 */
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Slips past the enemy next to the player in a chosen direction, landing on the free cell
    /// behind it.
    /// </summary>
    class ClassThiefAbilityJuke : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Juke";
        }

        public override string GetID()
        {
            return "UA_T_Juk";
        }

        public override string GetCommand()
        {
            return "Juke";
        }

        public override string GetSprite()
        {
            return "ThiefAbilityAtlas,icon_skill_juke_highlight";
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
            // Only the adjacent cell is checked, and any CombatObject counts: no hostility or
            // visibility test is made here.
            Cell EnemyCell = Player.CurrentCell.GetCellFromDirection(Direction);
            if (EnemyCell == null || EnemyCell.CombatObject == null)
            {
                Refuse("There's no enemy to get past.");
                return false;
            }
            // Dest is two steps from the player: the enemy stands one step along Direction, and
            // Dest is one step further.
            Cell Dest = EnemyCell.GetCellFromDirection(Direction);
            if (Dest == null || !Dest.IsWalkable() || !Dest.IsEmpty())
            {
                Refuse("There's something blocking the way.");
                return false;
            }
            // No stamina is taken in this method itself; DashTo's result is returned as is.
            return DashTo(Dest);
        }
    }
}
