using UnityEngine;

namespace QualeVel
{
    /// <summary>
    /// A missile at one visible enemy within range 6.
    /// </summary>
    class ClassWizardMagicMissile : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Magic Missile";
        }

        public override string GetID()
        {
            return "UA_WZ_MM";
        }

        public override string GetCommand()
        {
            return "MagicMissile";
        }

        public override string GetSprite()
        {
            return "WizardAbilityAtlas,icon_skill_magic_missile_highlight";
        }

        public override int GetStaminaCost()
        {
            return 1;
        }

        public override int GetRange()
        {
            return 6;
        }

        public override TargetedAbilityShape GetShape()
        {
            return TargetedAbilityShape.Cell;
        }

        /// <summary>
        /// A square without an enemy is refused and the targeting view stays open.
        /// </summary>
        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                Cell Target = Player.CurrentCell.ParentMap.GetCell(x, y);
                if (Target == null || Target.CombatObject == null || Target.CombatObject.IsPlayer())
                {
                    ViewEffects.FloatingBannerText("Choose an enemy.");
                    SoundManager.PlaySound("AbilityFail");
                    return;
                }
                Actor Enemy = Target.CombatObject;
                GameObject Missile = SpriteManager.Instance.CreateSprite("AdventureUIAtlas1,magic_missile");
                Throw T = Missile.AddComponent<Throw>();
                T.P1 = Player.CurrentCell.Center + new Vector3(0, 0, -500);
                T.P2 = Enemy;
                T.Update();
                Player.PlaySpriterAnimation("blockhead/staff_attack");
                Player.PlaySound("Blast1");
                Player.pPhysics.AttackActor(this, Enemy, 0, null, "Magic", 0);
                Player.pPhysics.bActed = true;
                AdventureController.Controller.Stamina -= GetStaminaCost();
                AdventureController.Controller.Views.SetView("Dungeon");
            };
        }
    }
}
