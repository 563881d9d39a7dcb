/*
 * Contract for announcing that mods were reloaded and that the allowed level of mods changed.
 */
using System;

namespace SongsOfConquest.Modding
{
    public interface IModReloaderSignal
    {
        event Action OnReloadMod;
        event Action<AllowedMods> OnModsStatusChanged;
        void SignalModReloaded();
    }
}
