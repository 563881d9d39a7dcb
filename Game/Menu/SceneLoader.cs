/*
 * Loads a main menu scene by logging its name and raising OnSceneLoaded with that scene, both
 * before Load returns.
 */
using System;
using SongsOfConquest.Client.Menu.Main;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Loading
{
    public enum SceneLoaderOptions
    {
        NoLoadingScreen,
    }

    public class SceneLoader
    {
        public event Action<MainMenuSceneType> OnSceneLoaded;

        public void Load(MainMenuSceneType scene, SceneLoaderOptions options)
        {
            Debug.Log($"Loading scene {scene}");
            OnSceneLoaded?.Invoke(scene);
        }
    }
}
