/*
 * Reads one mod straight from a folder on disk. Names are file names without their extension, and
 * every load reads the matching file in that folder. Loads finish during the call. Images come
 * back as new textures sized from the PNG header, without their pixels loaded, and clips are new
 * AudioClips that carry only the key as their name.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Mods;
using UnityEngine;

namespace ModManagement
{
    /// <summary>
    /// A mod that is a folder of files: texts by their extension, images as ".png" and clips as
    /// ".wav". A local folder has no mod service identifier; its version is the folder's last
    /// write time.
    /// </summary>
    public class FolderMod : IMod
    {
        private const string TextureExtension = ".png";
        private const string AudioExtension = ".wav";

        private readonly string _folder;
        /// <summary>
        /// Tags are kept in the order first added, and AddTag skips duplicates. The tags property
        /// returns a copy, so callers cannot change this list.
        /// </summary>
        private readonly List<ModTags> _tags = new List<ModTags>();

        public FolderMod(FileSystemPath path)
        {
            this.path = path;
            _folder = path.FullPath;
            name = Path.GetFileName(_folder);
            // The time is formatted with "o", the round-trip format. Since the time is UTC,
            // versions of the same folder sort as strings in time order.
            latestVersion = Directory.GetLastWriteTimeUtc(_folder).ToString("o");
        }

        public string name { get; }
        public FileSystemPath path { get; }
        public ModTags[] tags => _tags.ToArray();
        public string latestVersion { get; }
        public string modServiceIdentifier => string.Empty;

        public void AddTag(ModTags tag)
        {
            if (!_tags.Contains(tag))
            {
                _tags.Add(tag);
            }
        }

        public string[] ListText(string extension)
        {
            // Only the top folder is searched. Names come back without their extension and sorted
            // ordinally, so "B" sorts before "a".
            return Directory.GetFiles(_folder, "*" + extension)
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(x => x, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// The name and extension are joined exactly as given, so the extension must include its
        /// dot, as ".sprite" does.
        /// </summary>
        public bool HasText(string extension, string name) => File.Exists(FilePath(name, extension));

        /// <summary>
        /// The file is read synchronously inside this call, and the UniTask is already complete. A
        /// missing file throws from LoadText itself, not from awaiting the task.
        /// </summary>
        public UniTask<string> LoadText(string extension, string name) => new UniTask<string>(Task.FromResult(File.ReadAllText(FilePath(name, extension))));

        public bool HasTexture(string name) => File.Exists(FilePath(name, TextureExtension));

        // The size is read from the PNG header (IHDR width and height).
        public UniTask<Texture2D> LoadTexture(string name, ModManager.TextureSettings settings)
        {
            if (!HasTexture(name))
            {
                return new UniTask<Texture2D>(Task.FromResult<Texture2D>(null));
            }

            // A PNG starts with an 8-byte signature, then the IHDR chunk's 4-byte length and
            // 4-byte type. Width and height are therefore the big-endian ints at bytes 16 and 20.
            // A file shorter than 24 bytes throws here.
            var header = File.ReadAllBytes(FilePath(name, TextureExtension)).AsSpan(16, 8);
            var texture = new Texture2D(BinaryPrimitives.ReadInt32BigEndian(header), BinaryPrimitives.ReadInt32BigEndian(header.Slice(4)))
            {
                // Only the filter and wrap modes are applied. The compression and mipmap settings
                // are not read here.
                filterMode = settings.filterMode,
                wrapMode = settings.wrapMode
            };
            return new UniTask<Texture2D>(Task.FromResult(texture));
        }

        public async UniTask<UnityEngine.Sprite> LoadSprite(string name)
        {
            var texture = await LoadTexture(name, default);
            // Default settings give the zero enum values, Point filtering and Repeat wrapping. The
            // rect covers the whole texture, and the pivot (.5, .5) centres the sprite on it.
            return texture == null ? null : UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        }

        /// <summary>
        /// Lists ".wav" names the same way as texts: without their extension and sorted ordinally.
        /// </summary>
        public string[] ListAudio() => ListText(AudioExtension);

        public bool LoadAudio(string key, Action<AudioClip> onLoaded)
        {
            if (!File.Exists(FilePath(key, AudioExtension)))
            {
                return false;
            }

            // onLoaded is called synchronously before true is returned. When false is returned, it
            // is never called.
            onLoaded(new AudioClip { name = key });
            return true;
        }

        private string FilePath(string name, string extension) => Path.Combine(_folder, name + extension);
    }
}
