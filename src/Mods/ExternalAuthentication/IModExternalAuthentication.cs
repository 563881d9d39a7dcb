/*
 * Contract for one external authenticator, tried in descending Priority order, reporting success
 * asynchronously.
 */
using Fennelia.Utilities;
using SongsOfConquest.Client.Menu;

namespace SongsOfConquest.Mods.ExternalAuthentication
{
    public interface IModExternalAuthentication
    {
        int Priority { get; }
        Async<bool> TrySetAuthentication(IMenuSystem menuSystem);
    }
}
