/*
 * Turns one mod JSON file of type "language" into a registered language plus its strings. Resolve
 * builds a ModLanguageDefinition from "name", "code" and "nativeName", which default to English,
 * en and empty. It registers the definition with the language manifest and gathers the "keys"
 * entries into a dictionary. That dictionary goes through the profanity filter, and each entry is
 * then added to the localization manifest. A language that already exists is reported as an error,
 * but its keys are still added. Clear removes everything that mods put into both manifests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SongsOfConquest.Common.Localization;
using ModManagement;

namespace SongsOfConquest.Mods.Language
{
    public class ModLanguageResolver
    {
        public const string TypeName = "language";

        private readonly ILanguageManifest _languageManifest;
        private readonly ILocalizationManifest _manifest;
        private readonly IProfanityCacheManager _profanityCacheManager;

        public ModLanguageResolver(ILanguageManifest languageManifest, ILocalizationManifest manifest, IProfanityCacheManager profanityCacheManager)
        {
            _languageManifest = languageManifest;
            _manifest = manifest;
            _profanityCacheManager = profanityCacheManager;
        }

        public async UniTask<IEnumerable<ModErrorMessage>> Resolve(IMod mod, string fileName, JToken json,
            System.Threading.CancellationToken cancellationToken)
        {
            var listOfErrors = new List<ModErrorMessage>();
            var language = json["name"].TryGetValue("English");
            var languageCode = json["code"].TryGetValue("en");
            var nativeName = json["nativeName"].TryGetValue(string.Empty);

            var languageDefinition = new ModLanguageDefinition(language, languageCode, nativeName);
            // The out argument overwrites language with the name the manifest hands back, so the
            // error text and every later AddModKey call use that name rather than the JSON value.
            if (!_languageManifest.TryAddFromMod(languageDefinition, out language))
            {
                listOfErrors.Add(new ModErrorMessage
                {
                    modName = mod.name,
                    message = $"Unable to add new language of {language} ({languageCode}), because such a language already exist. Any keys will be added to the existing language!"
                });
            }

            // An empty array is passed as the default for the "keys" entry, so a file without it
            // adds no strings.
            var jsonEntries = json["keys"].ToArray(Array.Empty<JObject>());
            var languageEntries = new Dictionary<string, string>();

            foreach (var jsonEntry in jsonEntries)
            {
                // Only the first property of each object is read, so {"a":"x","b":"y"} contributes
                // only a. A key repeated in a later object overwrites the earlier value.
                var key = jsonEntry.Properties().First().Name;
                var value = jsonEntry.GetValue(key).TryGetValue(string.Empty);

                languageEntries[key] = value;
            }

            // The filter is awaited after all keys are gathered and before any reach the manifest.
            // It receives the same dictionary that the loop below reads, so the manifest gets the
            // contents as they stand after this call.
            await _profanityCacheManager.ApplyProfanityFilter(languageCode, languageEntries, mod.path, fileName, mod.latestVersion, cancellationToken);

            foreach (var languageEntry in languageEntries.Keys)
            {
                _manifest.AddModKey(language, languageEntry, languageEntries[languageEntry]);
            }

            mod.AddTag(ModTags.Language);

            return listOfErrors;
        }

        public void Clear()
        {
            _languageManifest.ClearMods();
            _manifest.ClearModLocalizations();
        }
    }
}
