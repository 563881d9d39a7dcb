/*
 * Types for bacterias, the lasting effects on a commander: their kinds and owner statuses, and a
 * serializable definition that pairs a kind with a duration so Unity can store it in assets.
 */
using System;
using UnityEngine;

namespace SongsOfConquest.Common.Bacterias
{
    public enum BacteriaOwnerStatus
    {
        None,
        Fearless
    }

    /// <summary>
    /// Lasting effects on a commander; a commander's specializations are of these types.
    /// </summary>
    public enum BacteriaTypes
    {
        Pathfinder,
        Quartermaster
    }

    public enum BacteriaDurationType
    {
        Infinite
    }

    /// <summary>
    /// Stores a duration type and a value; both fields are private and serialized, so code sets
    /// them only through the constructor.
    /// </summary>
    [Serializable]
    public struct BacteriaDuration
    {
        [SerializeField]
        private BacteriaDurationType _type;

        [SerializeField]
        private int _value;

        public BacteriaDuration(BacteriaDurationType type, int value)
        {
            _type = type;
            _value = value;
        }
    }

    [Serializable]
    public class SerializableBacteriaDef
    {
        public BacteriaTypes BacteriaType;

        [SerializeField]
        private BacteriaDuration _duration;

        public void SetDuration(BacteriaDuration duration)
        {
            _duration = duration;
        }
    }
}
