using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Arrow shot in a chosen direction that hits the first visible enemy within range.
    /// </summary>
    class ClassArcherAbilityShootArrow : BaseActivatedDirectionalAbility
    {
        public override string GetName()
        {
            return "Shoot Arrow";
        }

        public override string GetID()
        {
            return "UA_A_FA";
        }

        public override string GetCommand()
        {
            return "ShootArrow";
        }

        public override string GetSprite()
        {
            return "ArcherAbilityAtlas,icon_skill_arrow_highlight";
        }

        public override int GetStaminaCost()
        {
            return 1;
        }

        public int GetRange()
        {
            return 7;
        }

        /// <summary>
        /// Always returns false: the shot replaces the move. Nothing is spent when no enemy is in
        /// line before a wall.
        /// </summary>
        public override bool OnBeforeMove(string Direction)
        {
            if (!IsSelected || AdventureController.Controller.Stamina < GetStaminaCost())
            {
                return false;
            }
            Cell LineCell = Player.CurrentCell.GetCellFromDirection(Direction);
            for (int Range = GetRange(); LineCell != null && Range > 0 && !LineCell.IsOccluding(); Range--)
            {
                Actor Enemy = LineCell.CombatObject;
                if (Enemy != null && LineCell.Visible)
                {
                    AdventureController.Controller.Stamina -= GetStaminaCost();
                    ThrowAt("BaseItemAtlas1,arrow", Enemy);
                    Player.PlaySound("Bow");
                    // The hit waits for the arrow's flight.
                    Player.After(0.2f, delegate()
                    {
                        Player.pPhysics.AttackActor(this, Enemy, 0, null, "arrow", 0);
                    });
                    return EndMove();
                }
                LineCell = LineCell.GetCellFromDirection(Direction);
            }
            Refuse("There's no enemy in that direction.");
            return false;
        }
    }
}
