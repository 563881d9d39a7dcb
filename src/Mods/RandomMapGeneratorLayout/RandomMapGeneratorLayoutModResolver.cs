/*
 * Handles mod files of type "random-map-generator-layout" in the same way as the blueprint
 * resolver. The layout manifest also receives the mod's service identifier and latest version.
 * Success tags the mod RandomMap and returns no errors, failure returns one error carrying the
 * manifest's message, and Clear removes all layouts that mods added.
 */
using System;
using System.Collections.Generic;
using SongsOfConquest.Adventure.Map;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Mods.RandomMapGeneratorLayout
{
    public class RandomMapGeneratorLayoutModResolver
    {
        public const string TypeName = "random-map-generator-layout";

        private readonly IRandomMapGeneratorLayoutManifest _manifest;

        public RandomMapGeneratorLayoutModResolver(IRandomMapGeneratorLayoutManifest manifest)
        {
            _manifest = manifest;
        }

        public void Clear()
        {
            _manifest.ClearMods();
        }

        public IEnumerable<ModErrorMessage> Resolve(ModManagement.IMod mod, string fileName, string json)
        {
            // errorMessage is read only when the call returns false, and it becomes the message of
            // the single returned error.
            var wasSuccessful = _manifest.AddFromMod(mod.name, fileName, json, mod.modServiceIdentifier, mod.latestVersion, out var errorMessage);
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
