/*
 * Handles only Seen: the first sighting, while Swamp2 has not been won on any level, sets a
 * per-instance flag; the event always returns true.
 */
using System;


namespace QualeVel.Parts
{
    public class BossSpider : IPart
    {
        private bool bChat = false;

        
        public override void Register(Actor Object)
        {
            Object.RegisterPartEvent(this, "Seen");
        }

        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "Seen")
            {
                if (!bChat && !Rules.WonDungeonOnAnyLevel("Swamp2"))
                {
                    bChat = true;
                }
            }

            return true;
        }
    }
}
