/*
 * Describes a stack of one item kind: the enum lists the item kinds, and each instance pairs one
 * kind with a count set by the constructor.
 */
using System;

namespace GartaLin
{
    public class Resource
    {
        public enum eType
        {
            FOOD,
            MATERIALS,
            GOLD,
            KEY,
            WATER,
            BUCKET,
            PETROL,
            DYNAMITE,
            COIN,
            SECRET,
            NAILS,
            LAMP,
            TURNSCREW,
            ASSEMBLY,
            LIGHTER,
            TAMBOURINE,
            NECKLACE,
            RAILWHEEL,
            UPGRADE,
            FUSE,
            VENTIL,
            NUGGET
        }
        
        public eType Type;
        public int Count;

        public Resource(eType type, int count)
        {
            Type = type;
            Count = count;
        }

        /// <summary>
        /// Returns a new instance with the same type and count, so changing the copy's Count leaves
        /// this one unchanged.
        /// </summary>
        public Resource Clone()
        {
            return new Resource(Type, Count);
        }
    }
}
