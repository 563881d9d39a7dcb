// Stand-in for the mod service's sign-in (ModIO): stored credentials work once a sign-in succeeded.
using System;
using System.Collections.Generic;

namespace ModIO
{
    public static class UserAccountManagement
    {
        public static void ReauthenticateWithStoredExternalAuthData(bool hasUserAcceptedTermsOfUse, Action<UserProfile> onSuccess, Action<ErrorRecord> onError)
        {
            if (LocalUser.AuthenticationState == AuthenticationState.ValidToken)
            {
                UnityEngine.Debug.Log("Mod service: signed in with stored credentials");
                onSuccess(new UserProfile());
            }
            else
            {
                onError(new ErrorRecord { errorMessage = "No stored sign-in." });
            }
        }

        public static void AuthenticateWithSteamEncryptedAppTicket(string steamTicket, string emailAddress, bool acceptTermsOfUse, Action<UserProfile> onSuccess, Action<ErrorRecord> onError)
        {
            if (string.IsNullOrEmpty(steamTicket))
            {
                onError(new ErrorRecord { errorMessage = "Empty ticket." });
                return;
            }
            // Any non-empty ticket succeeds at once here, and the email and terms arguments are
            // ignored; mod.io's plugin sends them to its servers.
            LocalUser.AuthenticationState = AuthenticationState.ValidToken;
            UnityEngine.Debug.Log("Mod service: signed in with a Steam ticket");
            onSuccess(new UserProfile());
        }
    }

    public static class LocalUser
    {
        public static AuthenticationState AuthenticationState { get; internal set; }
    }

    public enum AuthenticationState
    {
        NoToken,
        ValidToken
    }

    public enum ExternalAuthenticationProvider
    {
        Steam
    }

    public static class APIClient
    {
        public static void GetTermsOfUse(ExternalAuthenticationProvider provider, Action<TermsOfUse> onSuccess, Action<ErrorRecord> onError)
        {
            // Fixed terms come back at once here; mod.io's plugin fetches them from its servers.
            onSuccess(new TermsOfUse
            {
                terms = "Mods are made by players.",
                links = new Dictionary<string, TermsOfUseLink>
                {
                    ["terms"] = new TermsOfUseLink { URL = "https://mods.example/terms", buttonText = "Read the terms" }
                },
                buttonText_agree = "I Agree",
                buttonText_disagree = "No, Thanks"
            });
        }
    }

    public class TermsOfUse
    {
        public string terms;
        public Dictionary<string, TermsOfUseLink> links;
        public string buttonText_agree;
        public string buttonText_disagree;
    }

    public class TermsOfUseLink
    {
        public string URL;
        public string buttonText;
    }

    public class UserProfile
    {
    }

    public class ErrorRecord
    {
        public string errorMessage;
    }
}
