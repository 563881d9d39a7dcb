/*
 * A menu component that opens the mod browser overlay when initialized and then navigates back to
 * a menu scene. Mods are reloaded with false before the overlay opens and with true after it
 * closes. An exception in any of these steps is logged, and navigation still happens. The target
 * is the injected return scene, with ModSelection mapped to Main. If a main menu manager is
 * present it changes the scene; otherwise the scene loader loads it without a loading screen.
 */
using System;
using Bitwave.Platform.ModIO;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Client.Menu;
using SongsOfConquest.Client.Menu.Loading;
using SongsOfConquest.Client.Menu.Main;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Mods.Menu
{
    public class ModMenu : MonoBehaviour, IInitializable
    {
        [Inject] private IMenuSystem _menuSystem;
        [Inject] private ReturnScene _returnScene = new ReturnScene(MainMenuSceneType.Main);
        [Inject] private IModFacade _modFacade;
        [Inject] private IModManager _bwModManager;
        [Inject] private MainMenuManagerContainer _mainMenuManagerContainer;
        /// <summary>
        /// Optional binding: when nothing is bound, the enum's default value is passed to
        /// OpenOverlay.
        /// </summary>
        [Inject(Optional = true)] private Bitwave.Platform.ModIO.BrowserStartMode _browserStartMode;

        public void Initialize()
        {
            // Fire-and-forget: Initialize returns before the browser closes, and the async method
            // catches and logs its own exceptions.
            OpenBrowserAndWait().Forget();
        }

        private async UniTask OpenBrowserAndWait()
        {
            try
            {
                await _modFacade.ReloadMods(false).ToUniTask();
                await _bwModManager.OpenOverlay(_browserStartMode);
                await _modFacade.ReloadMods(true).ToUniTask();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }

            var returnScene = _returnScene.type == MainMenuSceneType.ModSelection
                ? MainMenuSceneType.Main
                : _returnScene.type;
            
            if (_mainMenuManagerContainer?.CurrentManager != null)
            {
                _mainMenuManagerContainer.CurrentManager.ChangeScene(returnScene);
            }
            else
            {
                _menuSystem.SceneLoader.Load(returnScene, SceneLoaderOptions.NoLoadingScreen);
            }
        }
    }
}
