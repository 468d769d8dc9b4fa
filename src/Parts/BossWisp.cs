/*
 * Registers its actor as active the first time it enters a cell. On the first sighting it plays
 * the MeetIgnis quick chat, unless Swamp3 has been won on any level.
 */
using System;


namespace QualeVel.Parts
{
    public class BossWisp : IPart
    {
        /// <summary>
        /// A per-instance flag, so each wisp actor can show the chat once.
        /// </summary>
        private bool bChat = false;
        private bool bFirst = false;

        public override void Register(Actor Object)
        {
            Object.RegisterPartEvent(this, "EnteredCell");
            Object.RegisterPartEvent(this, "Seen");
           
        }

        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "EnteredCell")
            {
                // bFirst limits the activation to one call per instance.
                if (!bFirst)
                {
                    AdventureController.Controller.AddActiveActor(ParentObject);
                    bFirst = true;
                }

                return true;
            }
            if (E.ID == "Seen")
            {
                if (!bChat && !Rules.WonDungeonOnAnyLevel("Swamp3"))
                {
                    bChat = true;
                    
                    ViewManager.Manager.QuickChat("MeetIgnis");
                }
            }

            return true;
        }
    }
}
