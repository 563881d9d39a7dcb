/*
 * Lists commanders in two pools. The built-in definitions are assigned to the asset in Unity. The
 * runtime list is filled by AddModWielder and emptied by ClearModWielders. The mod list has no
 * SerializeField, so it starts empty on every new instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Common.Gamestate.Commander
{
    public interface IWielderManifest
    {
        bool TryGetLocalWielderInByName(string name, out LocalCommanderDefinition definition);
        void AddModWielder(ICommanderDefinition definition);
        void ClearModWielders();
    }

    /// <summary>
    /// The built-in commanders, found by their asset name, and the commanders that mods add.
    /// </summary>
    public class WielderManifest : ScriptableObject, IWielderManifest
    {
        [SerializeField]
        private LocalCommanderDefinition[] _localWielders = new LocalCommanderDefinition[0];

        private readonly List<ICommanderDefinition> _modWielders = new List<ICommanderDefinition>();

        public IReadOnlyList<ICommanderDefinition> ModWielders => _modWielders;

        public bool TryGetLocalWielderInByName(string name, out LocalCommanderDefinition definition)
        {
            // Matches the asset name with an exact, case-sensitive comparison and takes the first
            // match; with no match, definition is null and the method returns false.
            definition = System.Array.Find(_localWielders, x => x.name == name);
            return definition != null;
        }

        public void AddModWielder(ICommanderDefinition definition)
        {
            // Does not check for duplicates, so adding the same definition twice lists it twice.
            _modWielders.Add(definition);
        }

        public void ClearModWielders()
        {
            _modWielders.Clear();
        }
    }
}
