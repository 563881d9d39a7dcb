/*
 * Switches main menu scenes. MainMenuManager passes a requested scene to the menu system's scene
 * loader without a loading screen, and the container lets other code reach whichever manager is
 * current.
 */
using SongsOfConquest.Client.Menu.Loading;

namespace SongsOfConquest.Client.Menu.Main
{
    public enum MainMenuSceneType
    {
        Main,
        ModSelection,
    }

    /// <summary>
    /// Records one scene type, fixed at construction.
    /// </summary>
    public class ReturnScene
    {
        public readonly MainMenuSceneType type;

        public ReturnScene(MainMenuSceneType type)
        {
            this.type = type;
        }
    }

    public class MainMenuManager
    {
        private readonly IMenuSystem _menuSystem;

        public MainMenuManager(IMenuSystem menuSystem)
        {
            _menuSystem = menuSystem;
        }

        public void ChangeScene(MainMenuSceneType scene)
        {
            _menuSystem.SceneLoader.Load(scene, SceneLoaderOptions.NoLoadingScreen);
        }
    }

    /// <summary>
    /// Holds the manager of the open main menu; null while no main menu is open.
    /// </summary>
    public class MainMenuManagerContainer
    {
        public MainMenuManager CurrentManager { get; set; }
    }
}
