// Stand-in for the Steam client behind ISteamWrapper: always initialized, hands out a fresh ticket.
using System;
using Fennelia.Utilities;

namespace Fennelia.SocialPlatforms.Steam
{
    public class SteamWrapper : ISteamWrapper
    {
        public bool IsInitialized => true;

        public Async<(bool, string, string)> GetEncryptedAppTicket()
        {
            var ticket = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            return Async<(bool, string, string)>.MakePrecompleted((true, ticket, null));
        }
    }
}
