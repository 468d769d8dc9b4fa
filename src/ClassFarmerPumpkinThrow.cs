/*
 * Targeted square ability with range 6 and radius 1 that lobs a pumpkin at a chosen cell and
 * damages every non-player occupant around it. Bomb puts a placeholder actor on the target cell
 * carrying a one-shot animation callback that does the damage. It also starts the player's throw
 * animation, whose callback plays the explosion on that actor and fires AfterPumpkinBomb.
 * GetOnSelected calls Bomb, then ends the turn and spends 2 stamina.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QualeVel
{
    class ClassFarmerPumpkinThrow : BaseTargetedAbility
    {
        public override string GetName()
        {
            return "Pumpkin Bomb";
        }
        public override string GetID()
        {
            return "UA_A_FA";
        }
        public override string GetCommand()
        {
            return "PumpkinThrow";
        }

        public override string GetSprite()
        {
            return "FarmerAbilityAtlas,icon_skill_pumpkin_bomb_highlight";
        }

        public override int GetStaminaCost()
        {
            return 2;
        }

        public override int GetRadius()
        {
            return 1;
        }
        public override int GetRange()
        {
            return 6;
        }
        public override TargetedAbilityShape GetShape()
        {
            return TargetedAbilityShape.Square;
        }

        public override int GetDamageModifier()
        {
            return 0;
        }

        /// <summary>
        /// Static, with the player and ability passed in, so it can be called without a
        /// ClassFarmerPumpkinThrow instance.
        /// </summary>
        public static void Bomb(int x, int y, Actor Player, BaseTargetedAbility Ability)
        {
            Actor A = ActorFactory.Factory.CreateObject("Object");
            A.AddPart(new Parts.AnimationOneshot(delegate()
            {
                // Hit collects distinct actors, so one found in more than one scanned cell is
                // attacked once; the player is excluded.
                List<Actor> Hit = new List<Actor>();
                foreach (Cell C in AdventureController.Controller.CurrentMap.Cells[x, y].GetAdjacentCells(Ability.GetRadius(), true))
                {
                    if (C.CombatObject != null && !C.CombatObject.IsPlayer() && !Hit.Contains(C.CombatObject))
                    {
                        Hit.Add(C.CombatObject);
                    }
                }
                foreach (Actor B in Hit)
                {
                    // DMod falls back to 0 without an ability, and this class's own modifier is
                    // also 0.
                    int DMod = 0;
                    if (Ability != null)
                    {
                        DMod = Ability.GetDamageModifier();
                    }
                    Player.pPhysics.AttackActor(Ability, B, DMod, null, string.Empty, 0);
                }
                // The switch back to the Dungeon view happens inside the callback, after the
                // damage pass.
                AdventureController.Controller.Views.SetView("Dungeon");
            }));
            AdventureController.Controller.CurrentMap.Cells[x, y].AddActor(A);
            Player.pPhysics.Skeleton.PlaySpriterAnimation("blockhead/throw", delegate()
            {
                A.PlaySpriterAnimation("blockhead/pumpkin/pumkin splosion");
                Player.PlaySound("Bang");
                Player.FireEvent(new ActorEvent("AfterPumpkinBomb", "Cell", AdventureController.Controller.CurrentMap.Cells[x, y]));
            });
            Player.WaitForAnimationIdle();
        }

        public override ViewTargetedAbility._OnSelected GetOnSelected()
        {
            return delegate(int x, int y)
            {
                ClassFarmerPumpkinThrow.Bomb(x, y, Player, this);
                Player.pPhysics.bActed = true;
                AdventureController.Controller.Stamina -= GetStaminaCost();
            };
        }
    }
}
