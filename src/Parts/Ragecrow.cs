/*
 * Temporary part that adds one to Brain.Rage when its actor is created and destroys the actor
 * after three of the player's BeforeBeginTurn events. The Destroyed handler takes the one back
 * off.
 */
using System;
using UnityEngine;

namespace QualeVel.Parts
{
    public class Ragecrow : IPart
    {
        public int Tick = 3;
        public override void Register(Actor Object)
        {
            Player.RegisterPartEvent(this, "BeforeBeginTurn");
            Object.RegisterPartEvent(this, "ObjectCreated");
            Object.RegisterPartEvent(this, "Destroyed");
        }

        public override void Unregister(Actor Object)
        {
            Player.UnregisterPartEvent(this, "BeforeBeginTurn");
        }

        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "ObjectCreated")
            {
                Brain.Rage += 1;
                return true;
            }
            if (E.ID == "Destroyed")
            {
                Brain.Rage -= 1;
                return true;
            }
            if (E.ID == "BeforeBeginTurn")
            {
                // Tick runs 3, 2, 1, and the third turn start brings it to 0, unsubscribing from
                // the player before destroying the actor.
                Tick--;
                if (Tick <= 0)
                {
                    Player.UnregisterPartEvent(this, "BeforeBeginTurn");
                    ParentObject.Destroy();
                }
            }
            return true;
        }
    }
}
