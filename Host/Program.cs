/*
 * Runs the game's mod services as a console host. Main reads the storage folder and the mod
 * permission from the arguments, Session.Start binds the services into one container, and each
 * later input line becomes a command. All work goes through OnLoop and is waited on before the
 * next line is read: the install, every command and the disposal. Commands therefore run one at a
 * time, in input order and always after the install. The container is the state everything shares,
 * and the commands and the scene handler resolve their services from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.GameConfig;
using Fennelia.SocialPlatforms.Steam;
using Fennelia.Sound;
using Fennelia.Utilities;
using ModIOBrowser;
using SongsOfConquest;
using SongsOfConquest.Adventure.Map;
using SongsOfConquest.Client.Menu;
using SongsOfConquest.Client.Menu.BugReporting;
using SongsOfConquest.Client.Menu.Loading;
using SongsOfConquest.Client.Menu.Main;
using SongsOfConquest.Client.Menu.Mods;
using SongsOfConquest.Common.Campaign;
using SongsOfConquest.Common.Gamestate.Commander;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Common.Map;
using SongsOfConquest.Modding;
using SongsOfConquest.Mods;
using SongsOfConquest.Mods.ExternalAuthentication;
using SongsOfConquest.Mods.Menu;
using SongsOfConquest.Server.Adventure.Map.Provider;
using TMPro;
using UnityEngine;
using Zenject;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Host &lt;user storage folder&gt; [None|NoGameplay|Activated|All] [--filter-profanities],
        /// then one command a line on standard input.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Host <user storage folder> [None|NoGameplay|Activated|All] [--filter-profanities]");
                return 1;
            }

            // The permission is the first argument after the folder that does not start with "--",
            // and its case is ignored. For example, "Host saves --filter-profanities activated"
            // gives Activated, and "Host saves" gives All. The query is lazy, so later arguments
            // are never parsed. An unknown name makes Enum.Parse throw before any session starts.
            var allowed = args.Skip(1).Where(x => !x.StartsWith("--")).Select(x => Enum.Parse<AllowedMods>(x, true)).DefaultIfEmpty(AllowedMods.All).First();
            // The using declaration disposes the session when Main returns, after quit or at the
            // end of input.
            using var session = Session.Start(args[0], allowed, args.Contains("--filter-profanities"));
            string line;
            // Input ends when ReadLine gives null or a line trims to exactly "quit". The match is
            // case-sensitive, so "Quit" goes on to Command and is logged as unknown.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                session.Execute(line);
            }
            return 0;
        }
    }

    /// <summary>
    /// Does the engine's and the game's other installers' part: binds the game's services, loads
    /// the ModInstaller asset, and sends the triggers the game's settings and menus would send.
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// There is one container per session, and every binding and later Resolve uses it.
        /// Services bound AsSingle are therefore the same objects for the install, the commands and
        /// the scene handler.
        /// </summary>
        public DiContainer Container { get; } = new DiContainer();

        public static Session Start(string storageFolder, AllowedMods allowed, bool filterProfanities = false)
        {
            // These are static, so they hold for the whole process, and a second Session
            // overwrites them. They are set before Install runs, so the services created there see
            // them. A relative folder is made absolute against the current directory.
            FileSystemPath.PrimaryUserRoot = Path.GetFullPath(storageFolder);
            TextFilter.IsRequired = filterProfanities;
            var session = new Session();
            // Start returns only after the install has run on the engine loop and the loop is
            // idle.
            session.OnLoop(() => session.Install(allowed));
            return session;
        }

        public void Execute(string commandLine)
        {
            // Only single spaces split the line, and empty entries are dropped. So "allow   all"
            // gives ["allow", "all"], and a blank line gives no words and posts nothing. Tabs stay
            // inside words.
            var words = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                OnLoop(() => Command(words));
            }
        }

        public void Dispose()
        {
            // Disposes every IDisposable the container can resolve. This runs on the engine loop
            // like all other work, so it never overlaps a command.
            OnLoop(() => Container.ResolveAll<IDisposable>().ForEach(x => x.Dispose()));
        }

        /// <summary>
        /// Runs the action on the engine loop, which logs what it throws, and waits until the
        /// work it started is done.
        /// </summary>
        private void OnLoop(Action action)
        {
            EngineLoop.Post(action);
            // The wait makes Execute synchronous. Without it, the next input line could post work
            // while the previous command's work is still running.
            EngineLoop.WaitUntilIdle();
        }

        private void Install(AllowedMods allowed)
        {
            Container.Bind<ILog>().To<SongsOfConquest.Logger>().AsSingle();
            Container.BindInterfacesAndSelfTo<ModReloaderSignal>().AsSingle();
            Container.Bind<IAsyncTaskProcessor>().To<AsyncTaskProcessor>().AsSingle();
            Container.Bind<IFileSystemManager>().To<FileSystemManager>().AsSingle();
            Container.Bind<Bitwave.Platform.ModIO.IModManager>().To<Bitwave.Platform.ModIO.ModIOManager>().AsSingle();
            Container.Bind<IGameConfig>().To<GameConfig>().AsSingle();
            Container.Bind<ICustomSoundProvider>().To<CustomSoundProvider>().AsSingle();
            // The wielder manifest is an asset loaded from Resources and bound as a ready
            // instance, so the container never constructs one. Resources.Load gives null when no
            // asset has that name.
            Container.BindInstance<IWielderManifest>(Resources.Load<WielderManifest>("WielderManifest"));
            Container.Bind<ICampaignManifest>().To<CampaignManifest>().AsSingle();
            Container.Bind<IRandomMapGeneratorLayoutManifest>().To<RandomMapGeneratorLayoutManifest>().AsSingle();
            Container.Bind<IRandomMapGeneratorBlueprintManifest>().To<RandomMapGeneratorBlueprintManifest>().AsSingle();
            Container.Bind<ILanguageManifest>().To<LanguageManifest>().AsSingle();
            Container.BindInterfacesAndSelfTo<LocalizationManifest>().AsSingle();
            Container.Bind<IProfanityCacheManager>().To<ProfanityCacheManager>().AsSingle();
            Container.Bind<ILocalLevelSerializer>().To<LocalLevelSerializer>().AsSingle();
            Container.BindInterfacesAndSelfTo<AdventureMapProvider>().AsSingle();
            Container.BindInterfacesAndSelfTo<BugReporter>().AsSingle();
            Container.Bind<SceneLoader>().AsSingle();
            Container.BindInterfacesAndSelfTo<MenuSystem>().AsSingle();
            Container.Bind<MainMenuManager>().AsSingle();
            Container.Bind<MainMenuManagerContainer>().AsSingle();
            Container.BindInstance(new ReturnScene(MainMenuSceneType.Main));

            Container.Bind<ISteamWrapper>().To<SteamWrapper>().AsSingle();
            Container.BindInterfacesAndSelfTo<ModExternalAuthenticationManager>().AsSingle();
            Container.BindInterfacesTo<SteamModExternalAuthentication>().AsSingle();

            // The installer is a loaded asset, not something the container creates. It is injected
            // with this container first, so InstallBindings adds its bindings to the same
            // container that holds the bindings above.
            var installer = Resources.Load<ModInstaller>("ModInstaller");
            Container.Inject(installer);
            installer.InstallBindings();

            // ResolveRoots instantiates the non-lazy bindings. LocalizationManifest is then
            // resolved explicitly, so it exists before any Initialize call.
            Container.ResolveRoots();
            Container.Resolve<LocalizationManifest>();
            // Initialize is called by hand here. It runs only after every binding, including the
            // installer's, is in place, so an initializer can resolve any service.
            Container.ResolveAll<IInitializable>().ForEach(x => x.Initialize());

            // These handlers are added after Initialize, so a reload raised during initialization
            // is not logged.
            Container.Resolve<ModReloaderSignal>().OnModReloaded += () => Debug.Log("Mods reloaded");
            Container.Resolve<SceneLoader>().OnSceneLoaded += HandleSceneLoaded;
            // Commands reach the main menu through this container entry. It is set during the
            // install, and Start waits for the install to finish, so it is always set before the
            // first command.
            Container.Resolve<MainMenuManagerContainer>().CurrentManager = Container.Resolve<MainMenuManager>();
            // The browser builds its screen and list items through these factories. Each one
            // creates a bare GameObject carrying the game's component, with no prefab
            // instantiated.
            Browser.Prefab = new BrowserPrefab
            {
                CreateScreen = CreateBrowserScreen,
                CreateTagCategoryItem = () => new GameObject("TagCategory").AddComponent<FenneliaTagCategoryListItem>(),
                CreateTagItem = () => new GameObject("Tag").AddComponent<FenneliaTagListItem>(),
                CreateModDetailsTagItem = () => new GameObject("ModDetailsTag").AddComponent<FenneliaModDetailsTagListItem>(),
            };

            // Raised last, once every service is initialized and subscribed, so they all react to
            // the permission given on the command line.
            Container.Resolve<ModReloaderSignal>().RaiseModsStatusChanged(allowed);
        }

        private void Command(string[] words)
        {
            switch (words[0])
            {
                case "allow":
                    // A bare "allow" or an unknown status throws here. The engine loop logs it, as
                    // OnLoop describes, and Main still reads the next line.
                    Container.Resolve<ModReloaderSignal>().RaiseModsStatusChanged(Enum.Parse<AllowedMods>(words[1], true));
                    break;
                case "reload":
                    Container.Resolve<ModReloaderSignal>().RaiseReloadMod();
                    break;
                case "mods":
                    // Authentication is refreshed first. Then the main menu is asked to move to
                    // mod selection, which is the scene HandleSceneLoaded reacts to.
                    Container.Resolve<IModExternalAuthenticationManager>().RefreshAuthentication(Container.Resolve<IMenuSystem>());
                    Container.Resolve<MainMenuManagerContainer>().CurrentManager.ChangeScene(MainMenuSceneType.ModSelection);
                    break;
                case "maps":
                    // The listing task is not awaited here, and CancellationToken.None means
                    // nothing cancels it once it has started.
                    Container.Resolve<AdventureMapProvider>().ListDownloadedMaps(CancellationToken.None).Forget();
                    break;
                case "report":
                    Container.Resolve<BugReporter>().MakeReport();
                    break;
                default:
                    // Unknown commands are only logged. The quit command never reaches this
                    // switch, because Main stops before calling Execute.
                    Debug.Log($"Unknown command {words[0]}: allow <status>, reload, mods, maps, report, quit");
                    break;
            }
        }

        /// <summary>
        /// The mod selection scene holds the mod menu, injected and initialized as the scene
        /// context does.
        /// </summary>
        private void HandleSceneLoaded(MainMenuSceneType scene)
        {
            // Other scenes are ignored. Each load of mod selection adds a new ModMenu object, and
            // nothing here removes an earlier one.
            if (scene == MainMenuSceneType.ModSelection)
            {
                var modMenu = new GameObject("ModMenu").AddComponent<ModMenu>();
                // Injection comes first, so Initialize already sees its dependencies.
                Container.Inject(modMenu);
                modMenu.Initialize();
            }
        }

        /// <summary>
        /// The overlay's screen with the game's translation pieces, their fields set as the
        /// browser's prefab sets them.
        /// </summary>
        private static GameObject CreateBrowserScreen()
        {
            var screen = new GameObject("ModBrowser");
            // The screen is made inactive before any component is added. Unity does not call Awake
            // on components of an inactive object, so they wake only when the screen is activated,
            // after the fields below are set.
            screen.SetActive(false);
            screen.AddComponent<FenneliaModIOTranslationManager>();
            var textTranslation = screen.AddComponent<FenneliaModIOTextTranslation>();
            SetField(textTranslation, "_key", "ModBrowser/Header");
            // The _text field gets whatever TextMeshProUGUI the screen already holds. GetComponent
            // gives null if it holds none.
            SetField(textTranslation, "_text", screen.GetComponent<TextMeshProUGUI>());
            var dropdownTranslation = screen.AddComponent<FenneliaModIODropdownTranslation>();
            var multiTargetDropdown = screen.GetComponent<MultiTargetDropdown>();
            // Options are appended in order, so SortPopular is index 0 and SortNewest is index 1.
            multiTargetDropdown.options.Add(new TMP_Dropdown.OptionData { text = "SortPopular" });
            multiTargetDropdown.options.Add(new TMP_Dropdown.OptionData { text = "SortNewest" });
            SetField(dropdownTranslation, "_multiTargetDropdown", multiTargetDropdown);
            return screen;
        }

        private static void SetField(object target, string name, object value)
        {
            // Looks up a non-public instance field declared on the target's own type, so private
            // fields of a base class are not found. A wrong name makes GetField give null, and the
            // SetValue call then throws a NullReferenceException.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
