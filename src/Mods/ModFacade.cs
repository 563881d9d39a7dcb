/*
 * Loads, resolves and exposes the mods the game may use, gated by an allowed-mods status that
 * arrives through a reloader signal. A reload cancels any earlier one, clears the resolved list,
 * reloads the mod manager, then passes its mods to the resolver, which fills the shared list that
 * GetActivatedMods returns, and logs any errors as warnings. A reload can also start a side task
 * that queues unfiltered mod levels for profanity filtering. The facade registers itself as the
 * map provider's source of levels from installed mods, and Dispose undoes that registration and
 * the signal subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using ModManagement;
using SongsOfConquest.Common.Map;
using SongsOfConquest.Modding;
using SongsOfConquest.Server.Adventure.Map.Provider;
using UnityEngine.Pool;
using UnityEngine.Scripting;

namespace SongsOfConquest.Mods
{
    public class ModFacade : IModFacade, IAdventureMapSubprovider, IDisposable
    {
        private readonly IModManager _modManager;
        private readonly Bitwave.Platform.ModIO.IModManager _bwModManager;
        private readonly IModResolver _resolver;

        private readonly ILocalLevelSerializer _localLevelSerializer;
        private readonly IAdventureMapProvider _adventureMapProvider;
        private readonly IProfanityCacheManager _profanityCacheManager;
        private readonly ILog _log;
        private readonly IModReloaderSignal _signal;

        /// <summary>
        /// Token source for the latest reload, cancelled when a new reload starts or when mods
        /// become disallowed.
        /// </summary>
        private CancellationTokenSource _ctsOnReload;
        /// <summary>
        /// Last status received from the signal; reloads and level listing do nothing while it is
        /// None.
        /// </summary>
        private AllowedMods _allowedMods;

        /// <summary>
        /// Filled by the resolver during a reload and cleared at its start, so a caller holding the
        /// list from GetActivatedMods sees it change in place.
        /// </summary>
        private List<IMod> _resolvedMods = new List<IMod>();

        [Preserve]
        public ModFacade(IModManager modManager,
            Bitwave.Platform.ModIO.IModManager bwModManager,
            IModResolver resolver,
            ILocalLevelSerializer localLevelSerializer,
            IAdventureMapProvider adventureMapProvider,
            IProfanityCacheManager profanityCacheManager,
            ILog log,
            IModReloaderSignal signal)
        {
            _modManager = modManager;
            _bwModManager = bwModManager;
            _resolver = resolver;
            _localLevelSerializer = localLevelSerializer;
            _adventureMapProvider = adventureMapProvider;
            _profanityCacheManager = profanityCacheManager;
            _log = log;
            _signal = signal;

            // Registers this instance as the provider's source of locally downloaded levels;
            // Dispose sets it back to null.
            _adventureMapProvider.LocalDownloadedProvider = this;
            _signal.OnReloadMod += HandleReloadModSignal;
            _signal.OnModsStatusChanged += HandleModsStatusChanged;
        }

        /// <summary>
        /// Returns the live list, not a copy, and it stays empty from the start of a reload until
        /// the resolver fills it.
        /// </summary>
        public IReadOnlyList<IMod> GetActivatedMods()
        {
            return _resolvedMods;
        }

        public Async ReloadMods(bool filterForProfanities)
        {
            // Cancels the previous reload even when the status is None, so a running reload stops
            // and no new one starts.
            _ctsOnReload?.Cancel();
            if (_allowedMods == AllowedMods.None)
            {
                return Async.MakePrecompleted();
            }

            // A fresh source per reload, so cancelling the old token does not stop this reload.
            _ctsOnReload = new CancellationTokenSource();
            return Async.FromUniTask(ReloadModsTask(_ctsOnReload.Token, filterForProfanities), null);
        }

        private async UniTask ReloadModsTask(CancellationToken cancellationToken, bool filterForProfanities)
        {
            _log.Info("Reloading mods");
            // Cleared before the awaits, so the activated list is empty for the whole reload.
            _resolvedMods.Clear();
            await _modManager.Reload(true, cancellationToken);

            // The pooled list goes back to the pool when the method exits, including on
            // cancellation.
            using var pool = ListPool<ModErrorMessage>.Get(out var errorMessages);
            _log.Info($"Resolving/applying mods. Allowed mods {_allowedMods}.");
            // The resolver takes the current status, writes problems into errorMessages and the
            // accepted mods into _resolvedMods.
            await _resolver.Resolve(_modManager.mods, errorMessages, _allowedMods, _resolvedMods, cancellationToken);

            if (errorMessages.Count > 0)
            {
                foreach (var error in errorMessages)
                {
                    _log.Warning($"({error.modName}): {error.message}");
                }

                _log.Info("Mod query completed with errors");
            }
            else
            {
                _log.Info("Mod query completed without errors");
            }

            // The filtering is not awaited, so the reload, and any SignalModReloaded waiting on
            // it, completes before filtering ends; it still uses the reload's token.
            if (filterForProfanities)
            {
                //Start this on the side.
                FilterModsForProfanities(cancellationToken).Forget();
            }
        }

        private async UniTaskVoid FilterModsForProfanities(CancellationToken cancellationToken)
        {
            if(!_profanityCacheManager.ShouldFilterProfanitiesOnThisPlatform())
                return;
            // Works on an array copy, so changes to the manager's list during the awaits do not
            // affect the loop.
            var mods = _modManager.mods.ToArray();
            foreach (var mod in mods)
            {
                using var pool = ListPool<FileSystemPath>.Get(out var levelPaths);
                await _localLevelSerializer.List(mod.path, levelPaths, cancellationToken);

                foreach (var levelPath in levelPaths)
                {
                    // Levels already filtered for the mod's latest version are skipped; the rest
                    // are loaded and queued with that version.
                    if(await _profanityCacheManager.IsMapFiltered(levelPath, mod.latestVersion, cancellationToken))
                        continue;

                    var level = await _localLevelSerializer.Load(levelPath, cancellationToken, false);
                    _profanityCacheManager.QueueForProfanityFiltering(levelPath, level, mod.latestVersion);
                }
            }
        }

        /// <summary>
        /// Appends one (level path, mod identifier, latest version) entry per level file of each
        /// installed mod, without clearing results; a mod with 3 levels adds 3 entries and one with
        /// none adds nothing. It reads installed mods, not resolved ones.
        /// </summary>
        async UniTask IAdventureMapSubprovider.ListAllLevels(List<(FileSystemPath, string, string)> results, CancellationToken cancellationToken)
        {
            if (_allowedMods == AllowedMods.None)
                return;

            using var pool = ListPool<Bitwave.Platform.ModIO.IInstalledMod>.Get(out var bwMods);
            await _bwModManager.GetInstalledMods(bwMods, cancellationToken);
            
            foreach (var bwMod in bwMods)
            {
                using var levelsPool = ListPool<FileSystemPath>.Get(out var levels);
                await _localLevelSerializer.List(bwMod.Path, levels, cancellationToken);
                results.AddRange(levels.Select(resultPath => (resultPath, bwMod.Identifier, bwMod.LatestVersion)));
            }
        }

        public void Dispose()
        {
            _signal.OnReloadMod -= HandleReloadModSignal;
            _signal.OnModsStatusChanged -= HandleModsStatusChanged;
            _adventureMapProvider.LocalDownloadedProvider = null;
        }

        private void HandleModsStatusChanged(AllowedMods @new)
        {
            // A repeated status is ignored, so it does not trigger a second reload.
            if (_allowedMods == @new)
                return;

            _allowedMods = @new;
            switch (_allowedMods)
            {
                // Disallowing mods cancels a running reload and clears the resolver and the list
                // of activated mods.
                case AllowedMods.None:
                    _ctsOnReload?.Cancel();
                    _resolver.Clear();
                    _resolvedMods.Clear();
                    break;
                case AllowedMods.NoGameplay:
                case AllowedMods.Activated:
                case AllowedMods.All:
                    // A change between NoGameplay, Activated and All also reloads, since the
                    // resolver takes the status into account.
                    this.ReloadMods(false);
                    break;
                default:
                    // The unknown value has already been stored in _allowedMods when this throws.
                    throw new InvalidOperationException($"Invalid type of {nameof(AllowedMods)} found: {@new}. This needs code to be fixed!");
            }
        }

        private void HandleReloadModSignal()
        {
            if (_allowedMods == AllowedMods.None)
                return;
            
            // SignalModReloaded fires only after the reload finishes, and not at all when mods are
            // disallowed; these reloads skip profanity filtering.
            ReloadMods(false).Wait(() => _signal.SignalModReloaded());
        }
    }
}
