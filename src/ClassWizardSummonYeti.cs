using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// Summons a friendly yeti (blueprint "Yeti") on a free cell next to the player; it fights
    /// the player's enemies.
    /// </summary>
    class ClassWizardSummonYeti : BaseActivatedAbility
    {
        public override string GetName()
        {
            return "Summon Yeti";
        }

        public override string GetID()
        {
            return "UA_WZ_Yet";
        }

        public override string GetCommand()
        {
            return "SummonYeti";
        }

        public override string GetSprite()
        {
            return "WizardAbilityAtlas,icon_skill_yeti_highlight";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        /// <summary>
        /// With no free walkable cell around the player nothing is spent.
        /// </summary>
        public override bool OnActivated()
        {
            foreach (Cell C in Player.CurrentCell.GetEmptyAdjacentCells())
            {
                if (C.IsWalkable())
                {
                    Actor Yeti = C.AddActor("Yeti");
                    Yeti.SetHostile(false);
                    iTween.ScaleFrom(Yeti.pPhysics.Skeleton.SkeletonRoot, new Vector3(0, 0, 1), 1f);
                    C.PlayOneoffAnimation("blockhead/smoke_puff", 0f, new Vector3(0, -54, -100));
                    Player.PlaySpriterAnimation("blockhead/staff_attack");
                    Player.PlaySound("teleport");
                    Spend();
                    return false;
                }
            }
            Refuse("There's no room for a yeti.");
            return false;
        }
    }
}
