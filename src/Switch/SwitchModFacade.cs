/*
 * Implements IModFacade with no mods: both listings return empty arrays and ReloadMods returns an
 * already-completed Async, so callers never wait.
 */
using System;
using Fennelia.Utilities;
using ModManagement;

namespace SongsOfConquest.Switch
{
    public class SwitchModFacade : Mods.IModFacade
    {
        public IMod[] GetAllMods()
        {
            return Array.Empty<IMod>();
        }

        public Async ReloadMods()
        {
            return Async.MakePrecompleted();
        }

        public Mods.GameChangingMod[] ListGameChangingMods()
        {
            return Array.Empty<Mods.GameChangingMod>();
        }
    }
}
