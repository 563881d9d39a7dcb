/*
 * Reports downloaded maps. When a local downloaded subprovider is set, it fills a list of tuples
 * holding path, mod identifier and version; the count and each entry are then logged.
 */
using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SongsOfConquest.Server.Adventure.Map.Provider
{
    public class AdventureMapProvider : IAdventureMapProvider
    {
        public IAdventureMapSubprovider LocalDownloadedProvider { get; set; }

        /// <summary>
        /// Prints every downloaded map with its mod's identifier and version.
        /// </summary>
        public async UniTask ListDownloadedMaps(CancellationToken cancellationToken)
        {
            var maps = new List<(FileSystemPath, string, string)>();
            // With no subprovider set, nothing is awaited and the log shows zero maps.
            if (LocalDownloadedProvider != null)
            {
                await LocalDownloadedProvider.ListAllLevels(maps, cancellationToken);
            }

            Debug.Log($"Downloaded maps: {maps.Count}");
            foreach (var (path, identifier, version) in maps)
            {
                Debug.Log($"{path} (mod {identifier}, version {version})");
            }
        }
    }
}
