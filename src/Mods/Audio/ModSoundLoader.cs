/*
 * Defers loading one mod audio clip until Load is called, then hands the clip to the callback.
 */
using System;
using Fennelia.Sound;
using ModManagement;
using UnityEngine;

namespace SongsOfConquest.Mods.Audio
{
    public class ModSoundLoader : ICustomSoundLoader
    {
        private readonly IMod _mod;
        private readonly string _key;
        
        public ModSoundLoader(IMod mod, string key)
        {
            _mod = mod;
            _key = key;
        }
        
        public string key => _key;

        public void Load(Action<AudioClip> onComplete)
        {
            // With a null mod nothing is loaded and onComplete is never invoked.
            _mod?.LoadAudio(_key, onComplete);
        }
    }
}
