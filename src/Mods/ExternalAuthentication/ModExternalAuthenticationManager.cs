/*
 * Authenticates the user with mod.io: Initialize collects every registered authenticator by
 * descending Priority, then RefreshAuthentication first reauthenticates from stored external data
 * and, if that reports an error or throws, tries the authenticators one after another until one
 * succeeds. Two flags, in-progress and authenticated, are read and set by the callbacks to drop
 * overlapping or repeated calls. Initialize must run before any fallback, since the chain reads
 * the array it fills.
 */
using System;
using System.Linq;
using Fennelia.Utilities;
using ModIO;
using SongsOfConquest.Client.Menu;
using UnityEngine;
using UnityEngine.Scripting;
using Zenject;

namespace SongsOfConquest.Mods.ExternalAuthentication
{
    public interface IModExternalAuthenticationManager
    {
        void RefreshAuthentication(IMenuSystem menuSystem);
    }

    public class ModExternalAuthenticationManager : IModExternalAuthenticationManager, IInitializable
    {
        [Preserve]
        public ModExternalAuthenticationManager(DiContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            // Highest Priority first, e.g. priorities 5, 10, 1 are tried as 10, 5, 1;
            // StartAuthentication walks this array by index.
            _allAuthenticators = _container.ResolveAll<IModExternalAuthentication>()
                .OrderByDescending(x => x.Priority).ToArray();
        }

        public void RefreshAuthentication(IMenuSystem menuSystem)
        {
            if (_isAuthenticated)
            {
                return;
            }
            
            if (_authenticationInProgress)
            {
                //Already in progress, just ignoring the call
                return;
            }

            _authenticationInProgress = true;
            
            try
            {
                // Only this stored-data path sets _isAuthenticated; its error callback and a
                // thrown exception both fall back to the authenticator chain.
                ModIO.UserAccountManagement.ReauthenticateWithStoredExternalAuthData(true,
                    success =>
                    {
                        _authenticationInProgress = false;
                        _isAuthenticated = true;
                    }, error =>
                    {
                        StartAllAuthenticators(menuSystem);
                    });
            }
            catch (Exception)
            {
                StartAllAuthenticators(menuSystem);
            }
        }

        private void StartAllAuthenticators(IMenuSystem menuSystem)
        {
            if (LocalUser.AuthenticationState == AuthenticationState.ValidToken)
            {
                Debug.Log("Already have a valid token! No need to reauthenticate to mod.io");
                return;
            }
            
            _authenticationInProgress = true;

            if (_allAuthenticators.Length == 0)
            {
                return;
            }
            
            StartAuthentication(0, menuSystem);
        }

        private void StartAuthentication(int index, IMenuSystem menuSystem)
        {
            // The next authenticator starts only inside this callback after the previous one
            // reports failure, so at most one runs at a time.
            _allAuthenticators[index].TrySetAuthentication(menuSystem).Wait(success =>
            {
                if (success)
                {
                    // This clears the in-progress flag but leaves _isAuthenticated unset, so a
                    // later refresh tries the stored data again.
                    _authenticationInProgress = false;
                    return;
                }
                
                if (index + 1 < _allAuthenticators.Length)
                {
                    StartAuthentication(index + 1, menuSystem);
                    return;
                }

                _authenticationInProgress = false;
            });
        }

        private DiContainer _container;
        private IModExternalAuthentication[] _allAuthenticators;

        private bool _authenticationInProgress;
        private bool _isAuthenticated = false;
    }
}
