using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.Common.Map
{
    public interface ILocalLevelSerializer
    {
        UniTask List(FileSystemPath folder, List<FileSystemPath> results, CancellationToken cancellationToken);
        UniTask<LocalLevel> Load(FileSystemPath path, CancellationToken cancellationToken, bool loadMapData);
    }

    /// <summary>
    /// A map file's texts: a JSON object with "name" and "description".
    /// </summary>
    public class LocalLevel
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
