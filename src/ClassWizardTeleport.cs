/*
 * Moves the player to a chosen cell through a raw x,y callback. The cell is checked and the player
 * is placed on it and walked there quickly. The camera is then recentred, an AfterWizardTeleport
 * event is fired and effects are played before Finish.
 */
using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Teleports the player to a visible, empty, walkable cell within range 6.
    /// </summary>
    class ClassWizardTeleport : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Teleport";
        }

        public override string GetID()
        {
            return "UA_WZ_Tel";
        }

        public override string GetCommand()
        {
            return "WizardTeleport";
        }

        public override string GetSprite()
        {
            return "WizardAbilityAtlas,icon_skill_teleport_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override int GetRange()
        {
            return 6;
        }

        /// <summary>
        /// A blocked square is refused and the targeting view stays open.
        /// </summary>
        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                Cell NewCell = Player.CurrentCell.ParentMap.GetCell(x, y);
                // Rejects off-map squares, cells holding any combatant and unwalkable cells;
                // nothing is spent on refusal.
                if (NewCell == null || NewCell.CombatObject != null || !NewCell.IsWalkable())
                {
                    Refuse("You can only teleport to visible, empty tiles.");
                    return;
                }
                // AddActor puts the player on the new cell; HurryWalk then speeds up the visible
                // move there.
                NewCell.AddActor(Player);
                Player.pPhysics.HurryWalk();
                NewCell.CenterCamera();
                Player.PlaySound("teleport");
                // The event fires after the player stands on NewCell, so listeners see the new
                // position.
                Player.FireEvent("AfterWizardTeleport");
                // The skeleton grows from zero width and height to full size over half a second.
                iTween.ScaleFrom(Player.pPhysics.Skeleton.SkeletonRoot, new Vector3(0, 0, 1), 0.5f);
                NewCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0f, new Vector3(0, -54, -100));
                Finish();
            };
        }
    }
}
