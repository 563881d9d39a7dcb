using System;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Mods;
using UnityEngine;

namespace ModManagement
{
    public interface IMod
    {
        string name { get; }
        FileSystemPath path { get; }
        ModTags[] tags { get; }
        string latestVersion { get; }
        string modServiceIdentifier { get; }
        void AddTag(ModTags tag);

        /// <summary>
        /// Names, without the extension, of the mod's top-level files with that extension.
        /// </summary>
        string[] ListText(string extension);
        bool HasText(string extension, string name);
        UniTask<string> LoadText(string extension, string name);

        bool HasTexture(string name);

        /// <summary>
        /// Completes with null when the mod has no such image.
        /// </summary>
        UniTask<Texture2D> LoadTexture(string name, ModManager.TextureSettings settings);
        UniTask<UnityEngine.Sprite> LoadSprite(string name);

        string[] ListAudio();

        /// <summary>
        /// False when the mod has no clip of that key; otherwise onLoaded receives the clip.
        /// </summary>
        bool LoadAudio(string key, Action<AudioClip> onLoaded);
    }
}
