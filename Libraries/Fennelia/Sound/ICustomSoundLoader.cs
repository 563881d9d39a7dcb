/*
 * A sound known by key, loaded on request, that hands its clip to a callback.
 */
using System;
using UnityEngine;

namespace Fennelia.Sound
{
    public interface ICustomSoundLoader
    {
        string key { get; }
        void Load(Action<AudioClip> onComplete);
    }
}
