using System;

namespace SongsOfConquest.Modding
{
    /// <summary>
    /// Carries the settings' and menus' requests to reload mods or change the allowed-mods status,
    /// and tells OnModReloaded's listeners when a requested reload finished.
    /// </summary>
    public class ModReloaderSignal : IModReloaderSignal
    {
        public event Action OnReloadMod;
        public event Action<AllowedMods> OnModsStatusChanged;
        public event Action OnModReloaded;

        public void RaiseReloadMod()
        {
            OnReloadMod?.Invoke();
        }

        public void RaiseModsStatusChanged(AllowedMods allowedMods)
        {
            OnModsStatusChanged?.Invoke(allowedMods);
        }

        public void SignalModReloaded()
        {
            OnModReloaded?.Invoke();
        }
    }
}
