/*
 * Loads each mod's JSON files and hands each one to the sub-resolver that matches its "type"
 * field, or to the config resolver for the file named gameconfig. It collects every resolver's
 * error messages into a list the caller supplies. The public Resolve clears every sub-resolver
 * first, so each call rebuilds all resolved state instead of adding to an earlier run. For each
 * mod, AllowedMods decides which kinds of content may load. A mod is added to the result list when
 * at least one of its files, or its audio, reached a sub-resolver.
 */
using SongsOfConquest.Mods.Audio;
using SongsOfConquest.Mods.Campaign;
using SongsOfConquest.Mods.Language;
using SongsOfConquest.Mods.RandomMapGeneratorLayout;
using SongsOfConquest.Modding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using ModManagement;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SongsOfConquest.Mods
{
    public class ModResolver : IModResolver
    {
        private readonly ILog _log;
        /// <summary>
        /// Each of these sub-resolvers keeps state for one kind of mod content, and Clear resets
        /// all seven together.
        /// </summary>
        private readonly WielderModResolver _wielderResolver;
        private readonly ConfigModResolver _configResolver;
        private readonly CampaignModResolver _campaignResolver;
        private readonly RandomMapGeneratorLayoutModResolver _randomMapGeneratorLayoutModResolver;
        private readonly RandomMapGeneratorBlueprintModResolver _randomMapGeneratorBlueprintModResolver;
        private readonly ModLanguageResolver _languageResolver;
        private readonly AudioModResolver _audioResolver;

        public ModResolver(
            ILog log,
            WielderModResolver wielderResolver,
            ConfigModResolver configResolver,
            CampaignModResolver campaignResolver,
            RandomMapGeneratorLayoutModResolver randomMapGeneratorLayoutModResolver,
            RandomMapGeneratorBlueprintModResolver randomMapGeneratorBlueprintModResolver,
            ModLanguageResolver languageResolver,
            AudioModResolver audioResolver)
        {
            _log = log;
            _wielderResolver = wielderResolver;
            _configResolver = configResolver;
            _campaignResolver = campaignResolver;
            _randomMapGeneratorLayoutModResolver = randomMapGeneratorLayoutModResolver;
            _randomMapGeneratorBlueprintModResolver = randomMapGeneratorBlueprintModResolver;
            _languageResolver = languageResolver;
            _audioResolver = audioResolver;
        }

        /// <summary>
        /// Mods are resolved in enumeration order, and each one is awaited before the next begins.
        /// The errors and resolvedModsResult lists are only appended to, so entries already in them
        /// stay.
        /// </summary>
        public async UniTask Resolve(IEnumerable<IMod> mods, List<ModErrorMessage> errors, AllowedMods allowedMods, List<IMod> resolvedModsResult, CancellationToken cancellationToken = default)
        {
            // This runs before the loop, so content resolved by an earlier call is dropped even if
            // this call later fails or is cancelled partway.
            Clear();

            foreach (var mod in mods)
            {
                // When a mod has no accepted content, its errors stay in the list but the mod is
                // left out of the result.
                if (await Resolve(mod, errors, allowedMods, cancellationToken))
                {
                    resolvedModsResult.Add(mod);
                }
            }
        }

        public void Clear()
        {
            _wielderResolver.Clear();
            _configResolver.Clear();
            _campaignResolver.Clear();
            _randomMapGeneratorLayoutModResolver.Clear();
            _randomMapGeneratorBlueprintModResolver.Clear();
            _languageResolver.Clear();
            _audioResolver.Clear();
        }

        /// <summary>
        /// Returns true once any content reaches a sub-resolver, even if that sub-resolver reported
        /// errors, because success and errors are tracked separately.
        /// </summary>
        private async UniTask<bool> Resolve(IMod mod, List<ModErrorMessage> errors, AllowedMods allowedMods, CancellationToken cancellationToken)
        {
            var jsonFilesInMod = mod.ListText(".json");


            var didResolve = false;
            foreach (var fileName in jsonFilesInMod)
            {
                try
                {
                    var jsonText = await mod.LoadText(".json", fileName);
                    var token = JToken.Parse(jsonText);

                    // The config file is recognised by its name, not by a type node, and its name
                    // is checked against AllowedMods. Since that name is not among the types
                    // NoGameplay permits, it loads only under All. The continue skips the type
                    // lookup whether or not the file was allowed.
                    if (fileName.ToLower() == "gameconfig")
                    {
                        if (IsModTypeAllowed(fileName, allowedMods))
                        {
                            errors.AddRange(_configResolver.Resolve(mod, token));
                            didResolve = true;
                        }
                        continue;
                    }

                    if (token.Type == JTokenType.Array) // We currently don't do anything with generic arrays
                        continue;

                    // A scalar JSON root, such as a bare number, throws on this indexer and is
                    // reported as a parse error by the catch below. A missing key only logs to the
                    // Unity console and is not added to errors.
                    var typeToken = token["type"];
                    if (typeToken == null)
                    {
                        Debug.Log($"Json mod-file {fileName} did not contain a type node");
                        continue;
                    }

                    // The type is lowercased before both the permission check and the switch, so
                    // "Campaign" and "CAMPAIGN" both match. A null type passes the check only
                    // under All and then matches no case.
                    var type = typeToken.Value<string>()?.ToLower();
                    if (IsModTypeAllowed(type, allowedMods) == false)
                        continue;

                    // An allowed type that matches no case is skipped without setting didResolve.
                    // Layout and blueprint resolvers get the raw JSON text instead of the parsed
                    // token, while campaign and language resolvers are awaited and receive the
                    // cancellation token.
                    switch (type)
                    {
                        case "wielder": errors.AddRange(_wielderResolver.Resolve(mod, token)); didResolve = true; break;
                        case "campaign": errors.AddRange(await _campaignResolver.Resolve(mod, fileName, token, cancellationToken)); didResolve = true; break;
                        case RandomMapGeneratorLayoutModResolver.TypeName: errors.AddRange(_randomMapGeneratorLayoutModResolver.Resolve(mod, fileName, jsonText)); didResolve = true; break;
                        case RandomMapGeneratorBlueprintModResolver.TypeName: errors.AddRange(_randomMapGeneratorBlueprintModResolver.Resolve(mod, fileName, jsonText)); didResolve = true; break;
                        case ModLanguageResolver.TypeName: errors.AddRange(await _languageResolver.Resolve(mod, fileName, token, cancellationToken)); didResolve = true; break;
                    }
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    // The filter lets OperationCanceledException escape, so cancelling aborts the
                    // whole call. Any other exception, whether from bad JSON or from a
                    // sub-resolver throwing, becomes one error for this file, and the loop goes on
                    // to the next file.
                    errors.Add(new ModErrorMessage
                    {
                        modName = mod.name,
                        message = $"Could not parse {fileName}\n{e.Message}"
                    });
                }
            }


            // Audio is checked once per mod, after all JSON files and outside the try. An
            // exception here is therefore not turned into an error message. Because &&
            // short-circuits, the audio resolver is not called at all unless audio is allowed,
            // which happens only under All.
            if (IsModTypeAllowed("audio", allowedMods) && _audioResolver.Resolve(mod))
                didResolve = true;

            if (didResolve)
            {
                // For example, tags ["a","b"] give " with tags: a, b", while null or empty tags
                // give null, which interpolates as nothing.
                var tagMessage = mod.tags == null || mod.tags.Length == 0 ? null : $" with tags: {string.Join(", ", mod.tags)}";
                _log.Info($"{mod.name} mod successfully installed{tagMessage}", LogCategory.Data);
            }
            else
                _log.Info($"{mod.name} failed to resolve since {nameof(AllowedMods)} is set to {allowedMods}", LogCategory.Data);

            return didResolve;
        }

        /// <summary>
        /// All allows every type and None allows none. NoGameplay allows only campaigns and map
        /// generator layouts and blueprints; any other level allows nothing, and a null modType is
        /// allowed only under All.
        /// </summary>
        private bool IsModTypeAllowed(string modType, AllowedMods allowedMods)
        {
            if (allowedMods == AllowedMods.All)
                return true;
            else if (allowedMods == AllowedMods.None)
                return false;
            else
            {
                switch (modType?.ToLower())
                {
                    case "campaign":
                    case RandomMapGeneratorLayoutModResolver.TypeName:
                    case RandomMapGeneratorBlueprintModResolver.TypeName:
                        if (allowedMods == AllowedMods.NoGameplay) return true;
                        break;
                }

                return false;
            }
        }
    }
}
