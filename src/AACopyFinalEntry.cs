/*
 * Pairs a Guid with an IPart; the constructor stores both arguments unchanged.
 */
using System;

namespace QualeVel
{
    public class AACopyFinalEntry
    {
        public Guid ID;
        public IPart Part;
        public AACopyFinalEntry(Guid _ID, IPart _Part)
        {
            ID = _ID;
            Part = _Part;
        }
    }
}
