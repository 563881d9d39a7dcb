/*
 * Keeps the list of folder mods that Reload rebuilds from disk. Callers read the list through
 * mods, and it changes only on Reload. TextureSettings carries the options FolderMod reads when it
 * loads a texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ModManagement
{
    public interface IModManager
    {
        IReadOnlyList<IMod> mods { get; }
        UniTask Reload(bool force, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Finds the mods in the Mods folder of the user's storage: each folder directly inside it is
    /// one mod.
    /// </summary>
    public class ModManager : IModManager
    {
        private readonly FileSystemPath _modsPath;
        private readonly List<IMod> _mods = new List<IMod>();

        public ModManager(FileSystemPath modsPath, Settings settings)
        {
            _modsPath = modsPath;
        }

        public IReadOnlyList<IMod> mods => _mods;

        public UniTask Reload(bool force, CancellationToken cancellationToken)
        {
            // Cancellation is checked once, before the list is touched. A cancelled call keeps the
            // previous list, and once past this point the reload always finishes.
            cancellationToken.ThrowIfCancellationRequested();

            _mods.Clear();
            // CreateDirectory makes the folder when it is missing and returns it either way. A
            // missing Mods folder therefore gives an empty list rather than an error.
            var folders = Directory.CreateDirectory(_modsPath.FullPath).GetDirectories()
                .Select(x => x.Name)
                .OrderBy(x => x, StringComparer.Ordinal);
            foreach (var folder in folders)
            {
                // Each mod's path is built from the Mods folder's relative path, so it stays
                // relative to the user root. Every reload creates new FolderMod objects, so tags
                // added to the previous ones are not carried over.
                _mods.Add(new FolderMod(FileSystemPath.ForPrimaryUser(Path.Combine(_modsPath.RelativePath, folder))));
            }

            // All the work is done synchronously, and the returned task is already complete.
            return UniTask.CompletedTask;
        }

        [Serializable]
        public struct Settings
        {
        }

        [Serializable]
        public struct TextureSettings
        {
            public FilterMode filterMode;
            public bool useCompression;
            public bool useMipMaps;
            public TextureWrapMode wrapMode;
        }
    }
}
