/*
 * Represents a price as a list of resource and amount entries. Append adds an entry without
 * merging, so appending Gold twice gives two Gold entries. CostEntries exposes the entries
 * read-only, in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Common.Economy
{
    public enum ResourceType
    {
        None,
        Gold
    }

    [Serializable]
    public struct CostEntry
    {
        public ResourceType Type;
        public int Amount;
    }

    [Serializable]
    public class Cost
    {
        [SerializeField]
        private List<CostEntry> _costEntries = new List<CostEntry>();

        public IReadOnlyList<CostEntry> CostEntries => _costEntries;

        public void Append(ResourceType type, int amount)
        {
            _costEntries.Add(new CostEntry { Type = type, Amount = amount });
        }
    }
}
