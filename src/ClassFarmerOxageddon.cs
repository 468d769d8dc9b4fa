/*
 * Targeted line ability with range 6 and radius 0 that attacks every occupant on the chosen
 * squares. The callback from GetOnSelected plays a staggered ground-fire effect along
 * ViewTargetedAbility.SelectedSquares and attacks each occupied square. It then spends 3 stamina,
 * ends the player's turn and returns to the Dungeon view.
 */
using UnityEngine;

namespace QualeVel
{
    class ClassFarmerOxageddon : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Oxageddon";
        }

        public override string GetSprite()
        {
            return "FarmerAbilityAtlas,icon_skill_oxageddon";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        public override int GetRadius()
        {
            return 0;
        }
        public override int GetRange()
        {
            return 6;
        }
        public override TargetedAbilityShape GetShape()
        {
            return TargetedAbilityShape.Line;
        }

        public override int GetDamageModifier()
        {
            return 2;
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                float Delay = 0;
                // Delay grows by 0.1 seconds after every third square, so squares one to three
                // burn at 0, four to six at 0.1, and so on.
                int CellsInGroup = 0;
                Player.PlaySound("Bull1");
                foreach (Vector2i V2 in ViewTargetedAbility.SelectedSquares)
                {
                    Cell SelectedCell = Player.CurrentCell.ParentMap.GetCell(V2.x, V2.y);
                    SelectedCell.PlayOneoffAnimation("spells/groundfire", Delay, new Vector3(0, 0, -50));
                    CellsInGroup++;
                    if (CellsInGroup >= 3)
                    {
                        CellsInGroup = 0;
                        Delay += 0.1f;
                    }
                    if (SelectedCell.CombatObject != null)
                    {
                        // Each occupant takes one AttackActor with the +2 modifier.
                        Player.pPhysics.AttackActor(this, SelectedCell.CombatObject, GetDamageModifier(), null, string.Empty, 0);
                    }
                }
                // Stamina and the turn are charged even when no selected square held an occupant.
                Player.pPhysics.bActed = true;
                AdventureController.Controller.Stamina -= GetStaminaCost();
                AdventureController.Controller.Views.SetView("Dungeon");
            };
        }

    }
}
