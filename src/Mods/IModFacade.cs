/*
 * Lists the activated mods and reloads them, optionally filtering for profanities.
 */
using System.Collections.Generic;
using Fennelia.Utilities;
using ModManagement;

namespace SongsOfConquest.Mods
{
    public interface IModFacade
    {
        IReadOnlyList<IMod> GetActivatedMods();
        Async ReloadMods(bool filterForProfanities);
    }
}
