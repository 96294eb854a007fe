using System;

namespace RegionEditor
{
    public class CoordRecipient
    {
        /// <summary>
        /// One client version of offsets.txt: the pointer chain to the player's data and the
        /// offsets of its direction and position fields from the end of that chain.
        /// </summary>
        public struct offsets
        {
            public Int32[] baseChain;
            public Int32 dirX, dirY, dirZ, posX, posY, posZ;
        }
    }
}
