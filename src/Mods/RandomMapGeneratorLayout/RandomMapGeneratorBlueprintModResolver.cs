/*
 * Handles mod files of type "random-map-generator-blueprint" by passing the raw JSON, mod name and
 * file name to the blueprint manifest. On success the mod is tagged RandomMap and an empty array
 * is returned. On failure no tag is added, and the manifest's message is wrapped in a single
 * ModErrorMessage for this mod. Clear removes all blueprints that mods added.
 */
using System;
using System.Collections.Generic;
using SongsOfConquest.Adventure.Map;
using SongsOfConquest.Common.Utilities;

namespace SongsOfConquest.Mods.RandomMapGeneratorLayout
{
    public class RandomMapGeneratorBlueprintModResolver
    {
        public const string TypeName = "random-map-generator-blueprint";

        private readonly IRandomMapGeneratorBlueprintManifest _manifest;

        public RandomMapGeneratorBlueprintModResolver(IRandomMapGeneratorBlueprintManifest manifest)
        {
            _manifest = manifest;
        }

        public void Clear()
        {
            _manifest.ClearMods();
        }

        public IEnumerable<ModErrorMessage> Resolve(ModManagement.IMod mod, string fileName, string json)
        {
            // The manifest does the parsing and validation itself; this method only maps its bool
            // and message onto a tag or an error.
            var wasSuccessful = _manifest.AddFromMod(mod.name, fileName, json, out var errorMessage);
            if (wasSuccessful)
            {
                mod.AddTag(ModTags.RandomMap);
            }

            return wasSuccessful
                ? Array.Empty<ModErrorMessage>()
                : new[] 
                { 
                    new ModErrorMessage 
                    { 
                        modName = mod.name, 
                        message = errorMessage 
                    } 
                };
        }
    }
}
