/*
 * GetOnSelected gives the targeting view a callback wrapped by AtEnemy. The inner code receives
 * the chosen cell, attacks its combatant with the Vampric type and heals the player. It then sends
 * blood particles and calls Finish.
 */
using UnityEngine;
using QualeVel.Parts;
using QualeVel.Particles;

namespace QualeVel
{
    /// <summary>
    /// Drains a visible enemy within range 4: an attack on it, and the player heals 3.
    /// </summary>
    class ClassVampireAbilityDrainLife : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Drain Life";
        }

        public override string GetID()
        {
            return "UA_V_DL";
        }

        public override string GetCommand()
        {
            return "DrainLife";
        }

        public override string GetSprite()
        {
            return "VampireAbilityAtlas,icon_skill_drain_life_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override int GetRange()
        {
            return 4;
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return AtEnemy(delegate(Cell Target)
            {
                Actor Enemy = Target.CombatObject;
                Player.pPhysics.AttackActor(this, Enemy, 0, null, "Vampric", 0);
                // The heal is a flat 3, set straight on the player's Combat part, not tied to how
                // much damage the attack dealt.
                Player.GetPart<Combat>().Health += 3;
                // Blood drops fly from the victim to the player.
                for (int i = 0; i < 4; i++)
                {
                    // Each of the four drops gets a random splat sprite and a duration of 0.35
                    // plus Random(1,10)/50. A roll of 5, for example, gives 0.45. Both ends are
                    // raised 32 units above the cell centre and the player position.
                    ParticleManager.AddSpliner("BaseAtlas1,splat" + Rules.Random(1, 3) + "grey", new Vector3(Target.Center.x, Target.Center.y + 32.0f, 5), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32.0f, 5), 0.35f + Rules.Random(1, 10) / 50.0f, null, 1.0f, null, new Color(0.722f, 0.074f, 0.203f));
                }
                Player.PlaySound("slurp");
                // Finish comes last, after the attack, the heal and the effects.
                Finish();
            });
        }
    }
}
