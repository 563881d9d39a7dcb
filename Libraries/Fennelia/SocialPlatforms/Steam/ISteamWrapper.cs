using Fennelia.Utilities;

namespace Fennelia.SocialPlatforms.Steam
{
    public interface ISteamWrapper
    {
        bool IsInitialized { get; }

        /// <summary>
        /// Item1 says whether a ticket was had, Item2 is the ticket and Item3 the user's e-mail.
        /// </summary>
        Async<(bool, string, string)> GetEncryptedAppTicket();
    }
}
