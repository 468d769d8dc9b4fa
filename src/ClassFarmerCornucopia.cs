/*
 * Ultimate activated ability that refills the player's Combat part health to its maximum for 3
 * stamina. From Level 2 the first activation also raises the maximum by 30, and the bAddedExtra
 * flag keeps that raise from stacking on later uses of the same instance.
 */
using UnityEngine;

namespace QualeVel
{
    class ClassFarmerCornucopia : BaseActivatedAbility
    {
        public ClassFarmerCornucopia()
        {
            bUltimate = true;
        }
        public override string GetName()
        {
            return "Cornucopia";
        }

        public override string GetID()
        {
            return "UA_F_Cor";
        }

        public override string GetDescription()
        {
            return "Press icon to use.";
        }

        public override string GetSprite()
        {
            return "FarmerAbilityAtlas,icon_skill_horn_of_plenty_highlight";
        }

        public override string GetCommand()
        {
            return "Cornucopia";
        }

        public override int GetStaminaCost()
        {
            return 3;
        }

        public override string[] GetLevelTextLines()
        {
            return new string[] {
				"Heal to full HP.",
                "Heal to full HP and gain 30 bonus HP."
			};
        }

        public override string GetLevelText()
        {
            if (Level == 0)
            {
                return "Heal to full HP";
            }
            else if (Level == 1)
            {
                return "Heal to full HP..\n\n" +
                    "Next level:\n" +
                        "30 bonus hp.";
            }
            else if (Level == 2)
            {
                return "Heal to full HP and gain 30 bonus HP.";
            }

            return "Heals you to full hp.";
        }


        /// <summary>
        /// Set once the +30 has been applied and never cleared here, so the bonus is added at most
        /// once per ability object.
        /// </summary>
        public bool bAddedExtra = false;

        /// <summary>
        /// The maximum is raised before health is set from it, so at Level 2 a player with 100 max
        /// health ends at 130. Returns false on every path.
        /// </summary>
        public override bool OnActivated()
        {
            if (!bAddedExtra)
            {
                if (Level >= 2)
                {
                    bAddedExtra = true;
                    Player.GetPart<Parts.Combat>()._MaxHealth += 30;
                }
            }
            Player.GetPart<Parts.Combat>().Health = Player.GetPart<Parts.Combat>()._MaxHealth;
            AdventureController.Controller.Stamina -= GetStaminaCost();
            Player.PlaySound("WindChimes1");
            Player.PlaySpriterAnimation("blockhead/farmer_cornucopia");
            return false;
        }
    }
}
