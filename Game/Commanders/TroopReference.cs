/*
 * Refers to a troop stack by faction number, unit number, stack size and upgrade level, as in a
 * commander's starting units. It also names the adventure effects a commander shows on spawn and
 * death.
 */
using System;

namespace SongsOfConquest.Common
{
    public enum TroopUpgradeType
    {
        Base,
        Upgraded
    }

    public enum AdventureSpecialEffectType
    {
        None,
        Smoke
    }

    [Serializable]
    public struct TroopReference
    {
        public int Faction;
        public int Unit;
        public int Size;
        public TroopUpgradeType Upgrade;

        public TroopReference(int faction, int unit, int size, TroopUpgradeType upgrade)
        {
            Faction = faction;
            Unit = unit;
            Size = size;
            Upgrade = upgrade;
        }
    }
}
