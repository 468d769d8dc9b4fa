/*
 * Places a FireTrap actor on the cell next to the player in the chosen direction. It only acts
 * when the ability is selected and stamina covers the cost. Stamina is taken only after every
 * check on the cell has passed, and the move then ends through EndMove.
 */
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Sets a fire trap on the free cell next to the player in a chosen direction; it burns the
    /// first enemy that steps on it (Parts.FireTrap).
    /// </summary>
    class ClassThiefAbilityFireTrap : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Fire Trap";
        }

        public override string GetID()
        {
            return "UA_T_FT";
        }

        public override string GetCommand()
        {
            return "FireTrap";
        }

        public override string GetSprite()
        {
            return "ThiefAbilityAtlas,icon_skill_fire_trap_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override bool OnBeforeMove(string Direction)
        {
            // An unselected ability or too little stamina returns false with no message and
            // nothing spent.
            if (!IsSelected || AdventureController.Controller.Stamina < GetStaminaCost())
            {
                return false;
            }
            Cell TrapCell = Player.CurrentCell.GetCellFromDirection(Direction);
            // Refuses an off-map, unwalkable or occupied cell, or one already holding a FireTrap,
            // so traps never stack on one cell. Nothing is spent on refusal.
            if (TrapCell == null || !TrapCell.IsWalkable() || !TrapCell.IsEmpty() || TrapCell.HasActor("FireTrap"))
            {
                Refuse("There's something blocking the way.");
                return false;
            }
            // With a cost of 2 and 5 stamina, 3 remain.
            AdventureController.Controller.Stamina -= GetStaminaCost();
            TrapCell.AddActor("FireTrap");
            Player.PlaySound("poof");
            Player.pPhysics.Skeleton.PlaySpriterAnimation("blockhead/throw2", null);
            return EndMove();
        }
    }
}
