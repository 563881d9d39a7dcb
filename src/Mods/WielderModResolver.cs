/*
 * Builds a mod commander definition from JSON and registers it in the wielder manifest. Resolve
 * first picks a base definition: the built-in wielder named by "sprite" if there is one, otherwise
 * the configured default. Each missing JSON field then falls back to that base's value. Art and
 * audio are not loaded here; their references are stored in a WielderLoader, which loads them on
 * demand, preferring a built-in wielder of the same name and otherwise reading the mod's own
 * files. Specialization names that fail to parse are returned as errors, but the wielder is still
 * added.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using Newtonsoft.Json.Linq;
using SongsOfConquest.Adventure.Map;
using SongsOfConquest.Client.Adventure.Map;
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Common;
using SongsOfConquest.Common.Bacterias;
using SongsOfConquest.Common.Gamestate.Commander;
using UnityEngine;

namespace SongsOfConquest.Mods
{
    public class WielderModResolver
    {
        private readonly IWielderManifest _manifest;
        private readonly Settings _settings;

        public WielderModResolver(IWielderManifest manifest, Settings settings)
        {
            _manifest = manifest;
            _settings = settings;
        }

        public void Clear()
        {
            _manifest.ClearModWielders();
        }

        public ModErrorMessage[] Resolve(ModManagement.IMod mod, JToken json)
        {
            var errors = new System.Collections.Generic.List<ModErrorMessage>();

            // gotSprite is true only when "sprite" names a built-in wielder. Besides choosing the
            // base, it controls the later fallbacks for name, unique name, short name and portrait
            // offset.
            var gotSprite = _manifest.TryGetLocalWielderInByName((string)json["sprite"], out var definition);
            if (!gotSprite)
            {
                definition = _settings.defaultDefinition;
            }

            // A fresh CommanderStats is filled field by field, each value defaulting to the base's
            // OriginalValue. For example, JSON without "movement" copies the base's original
            // movement.
            var stats = new CommanderStats();
            stats.Defense.Overwrite(json["defense"].TryGetValue(definition.Stats.Defense.OriginalValue));
            stats.Offense.Overwrite(json["offense"].TryGetValue(definition.Stats.Offense.OriginalValue));
            stats.Movement.Overwrite(json["movement"].TryGetValue(definition.Stats.Movement.OriginalValue));
            stats.ViewRadius.Overwrite(json["viewRadius"].TryGetValue(definition.Stats.ViewRadius.OriginalValue));
            stats.Command.Overwrite(json["command"].TryGetValue(definition.Stats.Command.OriginalValue));
            stats.SpellDamagePowerPercent.Overwrite(json["spellDamagePowerPercent"].TryGetValue(definition.Stats.SpellDamagePowerPercent.OriginalValue));
            stats.PillageBonusPercent.Overwrite(json["pillageBonusPercent"].TryGetValue(definition.Stats.PillageBonusPercent.OriginalValue));
            stats.Essences.Order.Overwrite(json["order"].TryGetValue(definition.Stats.Essences.Order.OriginalValue));
            stats.Essences.Creation.Overwrite(json["creation"].TryGetValue(definition.Stats.Essences.Creation.OriginalValue));
            stats.Essences.Chaos.Overwrite(json["chaos"].TryGetValue(definition.Stats.Essences.Chaos.OriginalValue));
            stats.Essences.Arcana.Overwrite(json["arcana"].TryGetValue(definition.Stats.Essences.Arcana.OriginalValue));
            stats.Essences.Destruction.Overwrite(json["destruction"].TryGetValue(definition.Stats.Essences.Destruction.OriginalValue));
            // Statuses are replaced, not merged. A "statuses" list in the JSON supplies the whole
            // set; without one, the base's statuses are copied in.
            stats.Statuses.Clear();
            stats.Statuses.AddRange(json["statuses"].ToEnums<BacteriaOwnerStatus>(definition.Stats.Statuses.ToArray()));

            // An explicitly empty "name" is replaced by the built-in wielder's NameKey only when
            // the sprite matched one. With the default base, the empty value stands.
            var wielderName = JsonExtensions.TryGetValue(json, "name", definition.NameKey);
            if (string.IsNullOrEmpty(wielderName) && gotSprite)
            {
                wielderName = definition.NameKey;
            }

            // uniqueName defaults to the resolved wielder name, not to the base's UniqueName. The
            // base's UniqueName is used only when the result is empty and the sprite matched.
            var uniqueName = JsonExtensions.TryGetValue(json, "uniqueName", wielderName);
            if (string.IsNullOrEmpty(uniqueName) && gotSprite)
            {
                uniqueName = definition.UniqueName;
            }

            // Without a matched sprite, the short name defaults to the wielder's own name instead
            // of the default definition's short name.
            var shortNameKey = JsonExtensions.TryGetValue(json, "shortName", gotSprite ? definition.ShortNameKey : wielderName);
            var description = JsonExtensions.TryGetValue(json, "description", definition.DescriptionKey);
            var race = JsonExtensions.TryGetValue(json, "race", definition.Race);
            var titleKey = JsonExtensions.TryGetValue(json, "title", definition.TitleKey);
            var wielderUsageType = json["usage"].ToEnum(definition.Usage);

            // The loader receives raw references: a missing sprite, portrait or sketch arrives as
            // null, and a missing audio list as an empty array, which LoadAudio answers with a
            // null clip.
            var wielderLoader = new WielderLoader(
                _manifest,
                mod,
                (string)json["sprite"],
                (string)json["portrait"],
                (string)json["sketch"],
                json["selectionAudio"].ToStrings(System.Array.Empty<string>()),
                json["deselectionAudio"].ToStrings(System.Array.Empty<string>()),
                json["deathAudio"].ToStrings(System.Array.Empty<string>()),
                json["storeAudio"].ToStrings(System.Array.Empty<string>()),
                json["ejectAudio"].ToStrings(System.Array.Empty<string>()),
                json["tradeAudio"].ToStrings(System.Array.Empty<string>()),
                json["spawnAudio"].ToStrings(System.Array.Empty<string>()),
                json["reviveAudio"].ToStrings(System.Array.Empty<string>()),
                _settings.defaultMaterial
            );

            // Faction defaults to the base's FactionIndex cast to FactionTypes. It also sets the
            // default for CanGenerateZombies below, which is true only for Corpses.
            var faction = json["faction"].ToEnum((FactionTypes)definition.FactionIndex);
            var specializations = TryGetSpecializations(mod, wielderName, json, definition.Specializations, out var errorMessages);
            errors.AddRange(errorMessages);

            // Skills and BattleOnlySkills both read the JSON "skills" entry and differ only in the
            // base default they fall back to. ActionProviders, Icon, SpawnEffect and DeathEffect
            // always come from the base. PortraitPivotOffset defaults to zero unless the sprite
            // matched a built-in wielder.
            var wielderDefinition = new WielderModDefinition(faction, wielderLoader)
            {
                UniqueName = uniqueName,
                NameKey = wielderName,
                ShortNameKey = shortNameKey,
                DescriptionKey = description,
                TitleKey = titleKey,
                Usage = wielderUsageType,
                ShowInCodex = json["showInCodex"].TryGetValue(false),
                SelectableInTheLevelEditor = json["selectableInTheLevelEditor"].TryGetValue(false),
                Race = race,
                Class = json["class"].ToEnum(definition.Class),
                Stats = stats,
                Specializations = specializations,
                BattleOnlyStats = stats,
                Skills = json["skills"].ToSkillReferences(definition.Skills),
                BattleOnlySkills = json["skills"].ToSkillReferences(definition.BattleOnlySkills),
                SkillPool = json["skillPool"].ToEnum(definition.SkillPool),
                Units = json["units"].ToTroopReferences(definition.Units),
                ActionProviders = definition.ActionProviders,
                Cost = json["cost"].ToCost(definition.Cost),
                Icon = definition.Icon,
                SpawnEffect = definition.SpawnEffect,
                DeathEffect = definition.DeathEffect,
                PortraitPivotOffset = json["portraitPivotOffset"].ToVector2(gotSprite ? definition.PortraitPivotOffset : Vector2.zero),
                CanGenerateZombies = json["canGenerateZombies"].TryGetValue(faction == FactionTypes.Corpses)
            };

            // The wielder is registered even when specialization errors were collected; those
            // errors are only returned to the caller.
            _manifest.AddModWielder(wielderDefinition);

            mod.AddTag(ModTags.Wielder);

            return errors.ToArray();
        }

        /// <summary>
        /// Returns the base's specializations when TryGetValues reports no "specializations" list.
        /// Otherwise only names that parse as BacteriaTypes are kept, each with an infinite
        /// duration. For example, one valid and one unknown name yield one definition and one
        /// error. A present but empty list yields no specializations.
        /// </summary>
        private SerializableBacteriaDef[] TryGetSpecializations(
            ModManagement.IMod mod,
            string wielderName,
            JToken json,
            SerializableBacteriaDef[] defaultSpecializations,
            out System.Collections.Generic.List<ModErrorMessage> errors)
        {
            errors = new System.Collections.Generic.List<ModErrorMessage>();

            var serializableBacteriaDefs = new System.Collections.Generic.List<SerializableBacteriaDef>();
            if (!JsonExtensions.TryGetValues<string>(json, "specializations", out var jsonSpecializations))
            {
                return defaultSpecializations;
            }

            foreach (var jsonSpecialization in jsonSpecializations)
            {
                // The true argument makes the parse ignore case.
                if (System.Enum.TryParse(typeof(BacteriaTypes), jsonSpecialization, true, out var bacteriaType))
                {
                    var defToAdd = new SerializableBacteriaDef
                    {
                        BacteriaType = (BacteriaTypes)bacteriaType
                    };

                    defToAdd.SetDuration(
                        new BacteriaDuration(BacteriaDurationType.Infinite, 0)
                    );

                    serializableBacteriaDefs.Add(defToAdd);
                }
                else
                {
                    errors.Add(new ModErrorMessage
                    {
                        modName = mod.name,
                        message = $"Unable to find specialization called {jsonSpecialization} for wielder named {wielderName}"
                    });
                }
            }

            return serializableBacteriaDefs.ToArray();
        }

        /// <summary>
        /// Serializable settings: the material given to generated mod sprites, and the definition
        /// used as the base when "sprite" names no built-in wielder.
        /// </summary>
        [System.Serializable]
        public struct Settings
        {
            public Material defaultMaterial;
            public LocalCommanderDefinition defaultDefinition;
        }

        /// <summary>
        /// Holds asset references and loads them only when asked. Each loader first checks whether
        /// the reference names a built-in wielder and uses that wielder's assets; otherwise it
        /// reads from the mod.
        /// </summary>
        public class WielderLoader
        {
            private readonly IWielderManifest _manifest;
            private readonly ModManagement.IMod _mod;
            private readonly string _sprite;
            private readonly string _portrait;
            private readonly string _sketch;
            private readonly string[] _selectAudio;
            private readonly string[] _deselectAudio;
            private readonly string[] _deathAudio;
            private readonly string[] _storeAudio;
            private readonly string[] _ejectAudio;
            private readonly string[] _tradeAudio;
            private readonly string[] _spawnAudio;
            private readonly string[] _reviveAudio;
            private readonly Material _defaultMaterial;
            private readonly ModManagement.ModManager.TextureSettings _textureSettings;

            public WielderLoader(
                IWielderManifest manifest,
                ModManagement.IMod mod,
                string sprite,
                string portrait,
                string sketch,
                string[] selectAudio,
                string[] deselectAudio,
                string[] deathAudio,
                string[] storeAudio,
                string[] ejectAudio,
                string[] tradeAudio,
                string[] spawnAudio,
                string[] reviveAudio,
                Material defaultMaterial)
            {
                _manifest = manifest;
                _mod = mod;
                _sprite = sprite;
                _portrait = portrait;
                _sketch = sketch;
                _selectAudio = selectAudio;
                _deselectAudio = deselectAudio;
                _deathAudio = deathAudio;
                _storeAudio = storeAudio;
                _ejectAudio = ejectAudio;
                _tradeAudio = tradeAudio;
                _spawnAudio = spawnAudio;
                _reviveAudio = reviveAudio;
                _defaultMaterial = defaultMaterial;
                // Shared by portrait and sketch texture loads.
                _textureSettings = new ModManagement.ModManager.TextureSettings
                {
                    filterMode = FilterMode.Bilinear,
                    useCompression = true,
                    useMipMaps = false,
                    wrapMode = TextureWrapMode.Clamp
                };
            }

            public Async<GameObject> LoadSprite()
            {
                return Async.FromUniTask(LoadSpriteTask);
            }

            private async Cysharp.Threading.Tasks.UniTask<GameObject> LoadSpriteTask()
            {
                // A built-in wielder takes precedence: its prefab is instantiated and no mod
                // sprite is generated.
                if (_manifest.TryGetLocalWielderInByName(_sprite, out var localDef))
                {
                    return await localDef.InstantiatePrefab().ToUniTask();
                }

                var spriteBehavior = await ModManagement.Sprite.SpriteGenerator.Generate(_mod, _sprite, _defaultMaterial);

                // A failed generation returns null before any components are added.
                if (spriteBehavior == null)
                {
                    return null;
                }

                // Objects using the material named TeamColorMaterial get a TeamColorNode, and the
                // root gets a TeamColorController. Objects tagged billboard get a Billboard, and
                // the animator adapter is handed the sprite behaviour.
                spriteBehavior.GetGameObjectsWithMaterial("TeamColorMaterial").ForEach(x => x.AddComponent<TeamColorNode>());
                spriteBehavior.ParentGameObject.AddComponent<TeamColorController>();

                spriteBehavior.GetTaggedGameObjects("billboard").ForEach(x => x.AddComponent<Billboard>());

                spriteBehavior.ParentGameObject.AddComponent<WielderModAnimatorAdapter>().SetSpriteBehavior(spriteBehavior);
                return spriteBehavior.ParentGameObject;
            }

            public Async<Sprite> LoadPortrait()
            {
                // An empty portrait falls back to the sprite reference. If that reference names a
                // built-in wielder, its default portrait is used.
                var portrait = _portrait;
                if (string.IsNullOrEmpty(portrait))
                {
                    portrait = _sprite;
                }

                return _manifest.TryGetLocalWielderInByName(portrait, out var localDef)
                    ? localDef.LoadPortrait(CommanderPortraitType.Default)
                    : Async.FromUniTask(LoadSpriteFromTexture(portrait));
            }

            /// <summary>
            /// An empty sketch falls back to the portrait reference, or to the sprite when that is
            /// empty too, as the portrait does.
            /// </summary>
            public Async<Sprite> LoadSketch()
            {
                var sketch = _sketch;
                if (string.IsNullOrEmpty(sketch))
                {
                    sketch = string.IsNullOrEmpty(_portrait) ? _sprite : _portrait;
                }

                // A built-in match supplies its full-body sketch, not its portrait.
                return _manifest.TryGetLocalWielderInByName(sketch, out var localDef)
                    ? localDef.LoadFullBodySketch()
                    : Async.FromUniTask(LoadSpriteFromTexture(sketch));
            }
            private async Cysharp.Threading.Tasks.UniTask<Sprite> LoadSpriteFromTexture(string reference)
            {
                var texture = await _mod.LoadTexture(reference, _textureSettings);

                if (texture == null)
                {
                    return null;
                }

                // The sprite covers the whole texture with a centred pivot (0.5, 0.5). A null
                // texture gives a null sprite.
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
            }

            public Async<AudioClip> LoadAudio(CommanderCustomAudio type)
            {
                switch (type)
                {
                    case CommanderCustomAudio.Selection:
                        return LoadAudio(_selectAudio);
                    case CommanderCustomAudio.Deselection:
                        return LoadAudio(_deselectAudio);
                    case CommanderCustomAudio.Death:
                        return LoadAudio(_deathAudio);
                    case CommanderCustomAudio.Store:
                        return LoadAudio(_storeAudio);
                    case CommanderCustomAudio.Eject:
                        return LoadAudio(_ejectAudio);
                    case CommanderCustomAudio.Trade:
                        return LoadAudio(_tradeAudio);
                    case CommanderCustomAudio.Spawn:
                        return LoadAudio(_spawnAudio);
                    case CommanderCustomAudio.Revive:
                        return LoadAudio(_reviveAudio);
                    default:
                        // Any CommanderCustomAudio value without a case throws, with the value's
                        // name as the message.
                        throw new System.NotImplementedException(type.ToString());
                }
            }

            /// <summary>
            /// An empty list, or a GetRandom call that reports failure, completes immediately with
            /// null. GetRandom receives the whole seconds since startup as its int argument.
            /// </summary>
            private Async<AudioClip> LoadAudio(string[] audioNames)
            {
                if (audioNames.Length == 0)
                {
                    return Async<AudioClip>.MakePrecompleted(null);
                }

                if (!audioNames.GetRandom(out var audioName, (int)Time.realtimeSinceStartup))
                {
                    return Async<AudioClip>.MakePrecompleted(null);
                }

                var task = new Async<AudioClip>();

                // The clip arrives through the callback, which completes the task. If LoadAudio
                // returns false, the task is completed with null here so callers are not left
                // waiting.
                if (!_mod.LoadAudio(audioName, clip => task.Complete(clip)))
                {
                    task.Complete(null);
                }

                return task;
            }
        }
    }
}
