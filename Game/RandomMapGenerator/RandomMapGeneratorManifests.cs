/*
 * Records the random map generator layout and blueprint files that mods supply, once each file's
 * JSON shows a usable "name". Both manifest classes forward to the shared base Add. The blueprint
 * one passes null for the service identifier and version. Each instance keeps its own entry list,
 * and only ClearMods empties it.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SongsOfConquest.Adventure.Map
{
    public interface IRandomMapGeneratorLayoutManifest
    {
        bool AddFromMod(string modName, string fileName, string json, string serviceIdentifier, string version, out string error);
        void ClearMods();
    }

    public interface IRandomMapGeneratorBlueprintManifest
    {
        bool AddFromMod(string modName, string fileName, string json, out string error);
        void ClearMods();
    }

    public record RandomMapGeneratorModEntry(string ModName, string FileName, string Name, string ServiceIdentifier, string Version);

    /// <summary>
    /// Keeps the map generator files of packs. A file is accepted when its JSON object has a
    /// non-empty string "name"; otherwise the add fails with that reason.
    /// </summary>
    public abstract class RandomMapGeneratorModManifest
    {
        /// <summary>
        /// Entries stay in the order their files were added. Nothing checks for duplicates, so two
        /// files with the same name both stay.
        /// </summary>
        private readonly List<RandomMapGeneratorModEntry> _modEntries = new List<RandomMapGeneratorModEntry>();

        public IReadOnlyList<RandomMapGeneratorModEntry> ModEntries => _modEntries;

        public void ClearMods()
        {
            _modEntries.Clear();
        }

        protected bool Add(string modName, string fileName, string json, string serviceIdentifier, string version, out string error)
        {
            // JObject.Parse throws on text that is not a JSON object, such as malformed text or an
            // array. That case escapes as an exception instead of returning false with an error.
            var name = JObject.Parse(json)["name"];
            // The name must be a JSON string with at least one character. For example, {"name": 5}
            // has Type Integer and {"name": ""} is empty, and both are rejected here.
            if (name?.Type != JTokenType.String || string.IsNullOrEmpty((string)name))
            {
                error = $"{fileName} has no \"name\"";
                return false;
            }

            _modEntries.Add(new RandomMapGeneratorModEntry(modName, fileName, (string)name, serviceIdentifier, version));
            error = null;
            return true;
        }
    }

    public class RandomMapGeneratorLayoutManifest : RandomMapGeneratorModManifest, IRandomMapGeneratorLayoutManifest
    {
        public bool AddFromMod(string modName, string fileName, string json, string serviceIdentifier, string version, out string error)
        {
            return Add(modName, fileName, json, serviceIdentifier, version, out error);
        }
    }

    public class RandomMapGeneratorBlueprintManifest : RandomMapGeneratorModManifest, IRandomMapGeneratorBlueprintManifest
    {
        public bool AddFromMod(string modName, string fileName, string json, out string error)
        {
            return Add(modName, fileName, json, null, null, out error);
        }
    }
}
