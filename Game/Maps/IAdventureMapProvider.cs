using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.Server.Adventure.Map.Provider
{
    public interface IAdventureMapProvider
    {
        IAdventureMapSubprovider LocalDownloadedProvider { get; set; }
    }

    public interface IAdventureMapSubprovider
    {
        /// <summary>
        /// Adds each map as its path, its mod's identifier and its mod's version.
        /// </summary>
        UniTask ListAllLevels(List<(FileSystemPath, string, string)> results, CancellationToken cancellationToken);
    }

    public enum MapProviderType
    {
        Adventure,
    }
}
