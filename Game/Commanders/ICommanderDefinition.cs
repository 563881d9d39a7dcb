/*
 * Contract for a commander definition, either built-in or from a mod. It covers the text keys for
 * names and descriptions, adventure and battle-only stats and skills, specializations, starting
 * troops, cost and where the commander may be used. Portraits, sketch, prefab and audio come back
 * as Async results, so an implementation may load them later or return ready values. IsMod
 * separates mod commanders from built-in ones.
 */
using System.Collections.Generic;
using Fennelia.Utilities;
using SongsOfConquest.Common.Bacterias;
using SongsOfConquest.Common.Economy;
using SongsOfConquest.Common.GameActions;
using SongsOfConquest.Common.Skills;
using UnityEngine;

namespace SongsOfConquest.Common.Gamestate.Commander
{
    public interface ICommanderDefinition
    {
        bool ShowInCodex { get; }
        Async<Sprite> LoadPortrait(CommanderPortraitType type = default);
        Vector2 PortraitPivotOffset { get; }
        Async<Sprite> LoadFullBodySketch();
        Async<GameObject> InstantiatePrefab();
        Sprite Icon { get; }
        AdventureSpecialEffectType SpawnEffect { get; }
        AdventureSpecialEffectType DeathEffect { get; }
        bool SelectableInTheLevelEditor { get; }
        bool CanGenerateZombies { get; }
        bool IsMod { get; }
        Async<AudioClip> LoadCustomAudio(CommanderCustomAudio type);
        string UniqueName { get; }
        string NameKey { get; }
        string ShortNameKey { get; }
        string DescriptionKey { get; }
        string TitleKey { get; }
        string Race { get; }
        /// <summary>
        /// Turns a short key into an audio key for this commander; LocalCommanderDefinition
        /// prefixes it with UniqueName and an underscore.
        /// </summary>
        string CreateAudioKey(string key);
        Cost Cost { get; }
        ICommanderStats Stats { get; }
        ICommanderStats BattleOnlyStats { get; }
        SerializableBacteriaDef[] Specializations { get; }
        SkillReference[] Skills { get; }
        SkillReference[] BattleOnlySkills { get; }
        int FactionIndex { get; }
        TroopReference[] Units { get; }
        CommanderUsageType Usage { get; }
        SkillPoolTypes SkillPool { get; }
        List<IScriptableObjectActionProvider> ActionProviders { get; }
        CommanderClassType Class { get; }
    }
}
