/*
 * Signs the player into mod.io with a Steam encrypted app ticket, but only after the player
 * accepts mod.io's terms of use. TrySetAuthentication returns at once after an earlier success or
 * when the Steam wrapper is not initialized. Otherwise it chains three asynchronous steps:
 * AskTermsOfUse, fetching the ticket, then the mod.io sign-in. Any failure along the way completes
 * the returned Async with false. AskTermsOfUse checks a PlayerPrefs flag, so the terms popup
 * appears only until the player agrees once. The success flag lives only in this instance, while
 * the terms flag persists in PlayerPrefs.
 */
using ModIO;
using Fennelia.SocialPlatforms.Steam;
using SongsOfConquest.Common.Localization;
using Fennelia.Utilities;
using SongsOfConquest.Client.Menu;
using SongsOfConquest.Client.Menu.Popup;
using UnityEngine;

namespace SongsOfConquest.Mods.ExternalAuthentication
{
    public class SteamModExternalAuthentication : IModExternalAuthentication
    {
        private ISteamWrapper _steamWrapper;
        private ILocalizationHandler _localizationHandler;
        
        /// <summary>
        /// Set on the first successful sign-in, so later calls resolve true at once.
        /// </summary>
        private bool _didPreviouslySucceed;

        public SteamModExternalAuthentication(ISteamWrapper steamWrapper, ILocalizationHandler localizationHandler)
        {
            _steamWrapper = steamWrapper;
            _localizationHandler = localizationHandler;
        }
        
        public int Priority => 99;

        /// <summary>
        /// The returned Async completes true only when the sign-in success callback runs. Declining
        /// the terms, a failed ticket, a sign-in error or an exception each complete it with false.
        /// </summary>
        public Async<bool> TrySetAuthentication(IMenuSystem menuSystem)
        {
            if (_didPreviouslySucceed)
            {
                return Async<bool>.MakePrecompleted(_didPreviouslySucceed);
            }
            
            // This check comes before the terms step, so the popup is not shown when Steam cannot
            // supply a ticket.
            if (_steamWrapper.IsInitialized == false)
            {
                return Async<bool>.MakePrecompleted(false);
            }

            Async<bool> asyncToReturn = new Async<bool>();
            AskTermsOfUse(menuSystem).Wait((didAccept) =>
            {
                if (didAccept)
                {
                    _steamWrapper.GetEncryptedAppTicket().Wait((tuple) =>
                    {
                        try
                        {
                            // The tuple holds a success flag and then the two values passed to the
                            // sign-in call, in that order. A false flag completes false without
                            // contacting mod.io.
                            if (tuple.Item1)
                            {
                                // acceptTermsOfUse can be true here because this branch runs only
                                // after AskTermsOfUse resolved true.
                                ModIO.UserAccountManagement.AuthenticateWithSteamEncryptedAppTicket(
                                    tuple.Item2,
                                    tuple.Item3,
                                    acceptTermsOfUse: true,
                                    (profile) =>
                                    {
                                        _didPreviouslySucceed = true;
                                        asyncToReturn.Complete(true);
                                    },
                                    (error) =>
                                    {
                                        Debug.LogError("Failed to set external auth for Steam and Mod.IO. Message:" +
                                                       error.errorMessage);
                                        asyncToReturn.Complete(false);
                                    });
                            }
                            else
                            {
                                asyncToReturn.Complete(false);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // Exceptions thrown while starting the sign-in are caught here, so the
                            // returned Async is still completed instead of staying pending.
                            Debug.LogError("Failed to set external auth for Steam and Mod.IO. Message:" + e.Message);
                            asyncToReturn.Complete(false);
                        }
                    });
                }
                else
                {
                    asyncToReturn.Complete(false);
                }
            });
            return asyncToReturn;
        }

        private bool DidAcceptTermsOfUse()
        {
            // A missing key reads as 0, and any stored value other than 1 counts as not yet
            // accepted.
            int accepted = PlayerPrefs.GetInt("Steam_ModIO_TermsOfUseAccepted", 0);
            return accepted == 1;
        }

        private Async<bool> AskTermsOfUse(IMenuSystem menuSystem)
        {
            if (DidAcceptTermsOfUse())
            {
                return Async<bool>.MakePrecompleted(true);
            }
            
            Async<bool> asyncToReturn = new Async<bool>();
            APIClient.GetTermsOfUse(ExternalAuthenticationProvider.Steam, (termsInfo) =>
            {
                // The popup body is the terms text, a blank line, then one highlighted link line
                // per entry in termsInfo.links. For example, two links add two tagged lines after
                // the text.
                string termsText = termsInfo.terms + "\n\n";
                foreach(var linkPair in termsInfo.links) { 
                    termsText += "<hl><link=\"" + linkPair.Value.URL + "\">" + linkPair.Value.buttonText + "</link></hl>\n";
                }
               
                ((IPopup)menuSystem).AskQuestion(_localizationHandler.GetText("Common/TermsOfUse"), termsText, termsInfo.buttonText_agree, termsInfo.buttonText_disagree).Wait((callback) =>
                {
                    // Only agreement is stored. A declined popup leaves the flag unset, so the
                    // terms are asked again on the next call.
                    if (callback.Success)
                    {
                        PlayerPrefs.SetInt("Steam_ModIO_TermsOfUseAccepted", 1);
                    }
                    
                    asyncToReturn.Complete(callback.Success);
                });
            }, (e) =>
            {
                // If the terms cannot be fetched, the flow resolves false and nothing is stored.
                Debug.LogError("Failed get terms of use for Steam. Message:" + e.errorMessage);
                asyncToReturn.Complete(false);
            });
            return asyncToReturn;
        }
    }
}
