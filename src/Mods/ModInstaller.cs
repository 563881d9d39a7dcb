/*
 * Zenject installer asset that wires the mod system together. It binds the mod folder path and
 * settings to ModManager, binds the facade as a singleton through its interfaces, and builds a
 * resolver chain where each specialised resolver is injected only into ModResolver. The nested
 * ModLoader is created at startup and triggers the first reload, with profanity filtering, one
 * frame after initialization.
 */
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using ModManagement;
using SongsOfConquest.Mods.Audio;
using SongsOfConquest.Mods.Campaign;
using SongsOfConquest.Mods.Language;
using SongsOfConquest.Mods.RandomMapGeneratorLayout;
using UnityEngine;
using ModManager = ModManagement.ModManager;

namespace SongsOfConquest.Mods
{
    [CreateAssetMenu(fileName = "ModInstaller", menuName = "Installers/Mods")]
    public class ModInstaller : Zenject.ScriptableObjectInstaller<ModInstaller>
    {
        [SerializeField] 
        private string _modPath = "Mods";

        [SerializeField] 
        private ModManager.Settings _settings = default;

        [SerializeField]
        private WielderModResolver.Settings _wielderSettings = default;

        public override void InstallBindings()
        {
            // Folder relative to the primary user's storage, "Mods" unless the asset overrides it.
            var modPath = FileSystemPath.ForPrimaryUser(_modPath);


            // The path and settings are restricted to ModManager, so other consumers of
            // FileSystemPath or settings do not receive them.
            Container.BindInstance(modPath).WhenInjectedInto<ModManager>();

            Container.BindInterfacesTo<ModFacade>().AsSingle();

            Container.BindInstance(_settings).WhenInjectedInto<ModManager>();

            // The concrete ModManager is visible as IModManager only to ModFacade.
            Container.Bind<IModManager>()
                .To<ModManager>()
                .AsSingle()
                .WhenInjectedInto<ModFacade>();

            Container.BindInterfacesAndSelfTo<ModResolver>().AsSingle();

            Container.BindInstance(_wielderSettings).WhenInjectedInto<WielderModResolver>();
            // Each sub-resolver is a singleton visible only to ModResolver; the wielder one also
            // receives its own settings.
            Container.BindInterfacesAndSelfTo<WielderModResolver>().AsSingle().WhenInjectedInto<ModResolver>();
            Container.BindInterfacesAndSelfTo<ConfigModResolver>().AsSingle().WhenInjectedInto<ModResolver>();
            Container.BindInterfacesAndSelfTo<CampaignModResolver>().AsSingle().WhenInjectedInto<ModResolver>();
            Container.BindInterfacesAndSelfTo<RandomMapGeneratorLayoutModResolver>().AsSingle().WhenInjectedInto<ModResolver>();
            Container.BindInterfacesAndSelfTo<RandomMapGeneratorBlueprintModResolver>().AsSingle().WhenInjectedInto<ModResolver>();
            Container.BindInterfacesAndSelfTo<ModLanguageResolver>().AsSingle().WhenInjectedInto<ModResolver>();
            Container.BindInterfacesAndSelfTo<AudioModResolver>().AsSingle().WhenInjectedInto<ModResolver>();

            // NonLazy makes Zenject create it at startup, so Initialize runs even though nothing
            // requests it.
            Container.BindInterfacesAndSelfTo<ModLoader>().AsSingle().NonLazy();
            Container.BindInterfacesTo<ModBugReporter>().AsSingle().NonLazy();
        }

        public class ModLoader : Zenject.IInitializable, System.IDisposable
        {
            private readonly IModFacade _facade;
            private readonly IAsyncTaskProcessor _asyncTaskProcessor;

            public ModLoader(IModFacade facade, IAsyncTaskProcessor asyncTaskProcessor)
            {
                _facade = facade;
                _asyncTaskProcessor = asyncTaskProcessor;
            }

            public void Initialize()
            {
                // Waits one frame, then reloads with profanity filtering; the facade still skips
                // the reload if the status is None at that moment.
                _asyncTaskProcessor.WaitForNextFrame(1).Then(() => _facade.ReloadMods(true));
            }

            public void Dispose()
            {
                
            }
        }
    }
}
