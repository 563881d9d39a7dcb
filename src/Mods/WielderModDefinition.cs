/*
 * Describes a mod-supplied commander to code that works with ICommanderDefinition. It holds plain
 * settable properties that are filled in elsewhere and delegates every asset load, including
 * portrait, sketch, prefab and audio, to the WielderLoader passed in. The faction is fixed at
 * construction and is exposed only as its integer index.
 */
using System.Collections.Generic;
using Fennelia.Utilities;
using SongsOfConquest.Common;
using SongsOfConquest.Common.Bacterias;
using SongsOfConquest.Common.Economy;
using SongsOfConquest.Common.GameActions;
using SongsOfConquest.Common.Gamestate.Commander;
using SongsOfConquest.Common.Skills;
using UnityEngine;

namespace SongsOfConquest.Mods
{
    public class WielderModDefinition : ICommanderDefinition
    {
        private readonly FactionTypes _faction;
        private readonly WielderModResolver.WielderLoader _loader;

        public WielderModDefinition(FactionTypes faction, WielderModResolver.WielderLoader loader)
        {
            _faction = faction;
            _loader = loader;
        }

        public bool ShowInCodex { get; set; }
        /// <summary>
        /// The portrait type argument is not passed on, so every portrait request goes to the same
        /// loader call.
        /// </summary>
        public Async<Sprite> LoadPortrait(CommanderPortraitType type = default) => _loader.LoadPortrait();
        public Vector2 PortraitPivotOffset { get; set; }
        public Async<Sprite> LoadFullBodySketch() => _loader.LoadSketch();
        /// <summary>
        /// Instantiating the prefab is delegated to the loader's LoadSprite, so the GameObject
        /// comes from that loader.
        /// </summary>
        public Async<GameObject> InstantiatePrefab() => _loader.LoadSprite();
        public Sprite Icon { get; set; }
        public AdventureSpecialEffectType SpawnEffect { get; set; }
        public AdventureSpecialEffectType DeathEffect { get; set; }
        public bool SelectableInTheLevelEditor { get; set; }
        public bool CanGenerateZombies { get; set; }
        public bool IsMod => true;
        
        public Async<AudioClip> LoadCustomAudio(CommanderCustomAudio type) => _loader.LoadAudio(type);
        public string UniqueName { get; set; }
        public string NameKey { get; set; }
        public string ShortNameKey { get; set; }
        public string DescriptionKey { get; set; }
        public string TitleKey { get; set; }
        public string Race { get; set; }
        /// <summary>
        /// Audio keys are prefixed with UniqueName, so UniqueName "hero" and key "death" give
        /// "hero_death". UniqueName therefore has to be set before keys are built.
        /// </summary>
        public string CreateAudioKey(string key) => UniqueName + "_" + key;

        public Cost Cost { get; set; }
        public ICommanderStats Stats { get; set; }
        public ICommanderStats BattleOnlyStats { get; set; }

        public SerializableBacteriaDef[] Specializations { get; set; }
        public SkillReference[] Skills { get; set; }

        public SkillReference[] BattleOnlySkills { get; set; }

        /// <summary>
        /// The faction enum is cast to its underlying integer, the same form TroopReference
        /// receives for factions in the JSON readers.
        /// </summary>
        public int FactionIndex => (int)_faction;

        public TroopReference[] Units { get; set; }
        public CommanderUsageType Usage { get; set; }
        public SkillPoolTypes SkillPool { get; set; }
        public List<IScriptableObjectActionProvider> ActionProviders { get; set; }
        public CommanderClassType Class { get; set; }
    }
}
