/*
 * Serves a commander from a Unity asset. All data lives in serialized fields, and the
 * ICommanderDefinition getters expose them directly, including arrays, stats and cost. Edits made
 * through those getters therefore change the loaded instance of the asset. Collections start empty
 * and stats start as fresh objects, so a newly created asset never returns null for them. Loaders
 * build their result on the spot and return it wrapped by MakePrecompleted.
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
    /// <summary>
    /// A built-in commander. Its art is not shipped here, so the prefab, portrait and sketch are
    /// blank placeholders, and it has no custom audio.
    /// </summary>
    public class LocalCommanderDefinition : ScriptableObject, ICommanderDefinition
    {
        [SerializeField]
        private string _uniqueName;

        [SerializeField]
        private string _nameKey;

        [SerializeField]
        private string _shortNameKey;

        [SerializeField]
        private string _descriptionKey;

        [SerializeField]
        private string _titleKey;

        [SerializeField]
        private string _race;

        [SerializeField]
        private FactionTypes _faction;

        [SerializeField]
        private CommanderUsageType _usage;

        [SerializeField]
        private CommanderClassType _class;

        [SerializeField]
        private SkillPoolTypes _skillPool;

        [SerializeField]
        private bool _showInCodex;

        [SerializeField]
        private bool _selectableInTheLevelEditor;

        [SerializeField]
        private bool _canGenerateZombies;

        [SerializeField]
        private Vector2 _portraitPivotOffset;

        [SerializeField]
        private Sprite _icon;

        [SerializeField]
        private AdventureSpecialEffectType _spawnEffect;

        [SerializeField]
        private AdventureSpecialEffectType _deathEffect;

        [SerializeField]
        private CommanderStats _stats = new CommanderStats();

        [SerializeField]
        private CommanderStats _battleOnlyStats = new CommanderStats();

        /// <summary>
        /// Zero-length arrays rather than null, so callers can loop over a new asset's
        /// specializations, skills and units without checks.
        /// </summary>
        [SerializeField]
        private SerializableBacteriaDef[] _specializations = new SerializableBacteriaDef[0];

        [SerializeField]
        private SkillReference[] _skills = new SkillReference[0];

        [SerializeField]
        private SkillReference[] _battleOnlySkills = new SkillReference[0];

        [SerializeField]
        private TroopReference[] _units = new TroopReference[0];

        [SerializeField]
        private Cost _cost = new Cost();

        public string UniqueName => _uniqueName;
        public string NameKey => _nameKey;
        public string ShortNameKey => _shortNameKey;
        public string DescriptionKey => _descriptionKey;
        public string TitleKey => _titleKey;
        public string Race => _race;
        /// <summary>
        /// Casts the faction enum to its int in declared order, so Arleon gives 0, Corpses 1 and
        /// Sandmakers 2.
        /// </summary>
        public int FactionIndex => (int)_faction;
        public CommanderUsageType Usage => _usage;
        public CommanderClassType Class => _class;
        public SkillPoolTypes SkillPool => _skillPool;
        public bool ShowInCodex => _showInCodex;
        public bool SelectableInTheLevelEditor => _selectableInTheLevelEditor;
        public bool CanGenerateZombies => _canGenerateZombies;
        /// <summary>
        /// Always false, which marks every instance of this class as built-in.
        /// </summary>
        public bool IsMod => false;
        public Vector2 PortraitPivotOffset => _portraitPivotOffset;
        public Sprite Icon => _icon;
        public AdventureSpecialEffectType SpawnEffect => _spawnEffect;
        public AdventureSpecialEffectType DeathEffect => _deathEffect;
        public ICommanderStats Stats => _stats;
        public ICommanderStats BattleOnlyStats => _battleOnlyStats;
        public SerializableBacteriaDef[] Specializations => _specializations;
        public SkillReference[] Skills => _skills;
        public SkillReference[] BattleOnlySkills => _battleOnlySkills;
        public TroopReference[] Units => _units;
        public Cost Cost => _cost;
        /// <summary>
        /// A new empty list for each instance; it is an auto-property without SerializeField, so
        /// nothing stored in the asset fills it.
        /// </summary>
        public List<IScriptableObjectActionProvider> ActionProviders { get; } = new List<IScriptableObjectActionProvider>();

        /// <summary>
        /// For example, UniqueName "Knight" and key "Spawn" give "Knight_Spawn".
        /// </summary>
        public string CreateAudioKey(string key) => UniqueName + "_" + key;

        public Async<GameObject> InstantiatePrefab()
        {
            // Each call creates another empty GameObject in the active scene, named after this
            // asset.
            return Async<GameObject>.MakePrecompleted(new GameObject(name));
        }

        public Async<Sprite> LoadPortrait(CommanderPortraitType type = default)
        {
            return Async<Sprite>.MakePrecompleted(CreateBlankSprite());
        }

        public Async<Sprite> LoadFullBodySketch()
        {
            return Async<Sprite>.MakePrecompleted(CreateBlankSprite());
        }

        public Async<AudioClip> LoadCustomAudio(CommanderCustomAudio type)
        {
            // Returns a null clip for every audio type, so callers get no sound for any moment.
            return Async<AudioClip>.MakePrecompleted(null);
        }

        /// <summary>
        /// Builds a new 4 by 4 texture and a sprite over its whole area with the pivot at the
        /// centre; each call makes fresh objects and shares none.
        /// </summary>
        private static Sprite CreateBlankSprite()
        {
            var texture = new Texture2D(4, 4);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        }
    }
}
