/*
 * Contract for screening map and mod text for profanity. It reports whether this platform needs
 * screening and whether a map at a given version was already screened. It also screens a local
 * level or a language's text entries.
 */
using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Common.Map;

namespace SongsOfConquest
{
    public interface IProfanityCacheManager
    {
        bool ShouldFilterProfanitiesOnThisPlatform();
        UniTask<bool> IsMapFiltered(FileSystemPath path, string version, CancellationToken cancellationToken);
        void QueueForProfanityFiltering(FileSystemPath path, LocalLevel level, string version);
        UniTask ApplyProfanityFilter(string languageCode, Dictionary<string, string> entries, FileSystemPath modPath, string fileName, string version, CancellationToken cancellationToken);
    }
}
