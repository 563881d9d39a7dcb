using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;

namespace SongsOfConquest.Common.Map
{
    /// <summary>
    /// Finds the ".map" files in a folder and its subfolders, and reads a map's texts.
    /// </summary>
    public class LocalLevelSerializer : ILocalLevelSerializer
    {
        public UniTask List(FileSystemPath folder, List<FileSystemPath> results, CancellationToken cancellationToken)
        {
            if (Directory.Exists(folder.FullPath))
            {
                var files = Directory.GetFiles(folder.FullPath, "*.map", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var file in files)
                {
                    var relativePath = Path.Combine(folder.RelativePath, Path.GetRelativePath(folder.FullPath, file));
                    results.Add(FileSystemPath.ForPrimaryUser(relativePath));
                }
            }

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Only the texts are read; loadMapData makes no difference in this form.
        /// </summary>
        public UniTask<LocalLevel> Load(FileSystemPath path, CancellationToken cancellationToken, bool loadMapData)
        {
            var level = JsonConvert.DeserializeObject<LocalLevel>(File.ReadAllText(path.FullPath));
            return new UniTask<LocalLevel>(Task.FromResult(level));
        }
    }
}
