/*
 * Describes a campaign supplied by a mod. The resolver fills in its metadata at creation, while
 * textures, sprites and credits text are fetched lazily from the mod as asynchronous,
 * reference-counted assets. Background, profile and icon all go through LoadTexture with one
 * shared set of import settings. Credits fall back to the game's built-in credits when the mod
 * names no file or lacks the named one.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using ModManagement;
using SongsOfConquest.Common.Campaign;
using UnityEngine;

namespace SongsOfConquest.Mods.Campaign
{
    using ModTextureSettings = ModManager.TextureSettings;

    public class CampaignModDefinition : ICampaignDefinition
    {
        private readonly IMod _mod;
        private readonly string _identifier;
        private readonly string _profileTexture;
        private readonly string _iconTexture;
        private readonly string _backgroundTexture;
        private readonly string _creditsJson;

        public CampaignType Type => CampaignType.Mod;
        public string Identifier => _identifier;
        public FactionTypes Faction { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Description { get; set; }
        public string Callout { get; set; }
        
        /// <summary>
        /// True whenever a credits file name was given, even if the mod lacks that file;
        /// LoadCreditsJson then quietly returns the built-in credits.
        /// </summary>
        public bool HasCredits => !string.IsNullOrEmpty(_creditsJson);
        public List<ICampaignMapDefinition> Maps { get; set; }
        public string IntroVideo => string.Empty;
        public ContentProfileType ContentProfile => ContentProfileType.SoC;

        public CampaignModDefinition(IMod mod, string identifier, string profileTexture, string backgroundTexture, string creditsJson, string iconTexture)
        {
            _mod = mod;
            _identifier = identifier;
            _profileTexture = profileTexture;
            _backgroundTexture = backgroundTexture;
            _creditsJson = creditsJson;
            _iconTexture = iconTexture;
        }

        public Async<IRefCountedAsset<Texture2D>> LoadBackground()
        {
            return LoadTexture(_backgroundTexture);
        }

        public Async<IRefCountedAsset<Texture2D>> LoadProfile()
        {
            return LoadTexture(_profileTexture);
        }

        public Async<IRefCountedAsset<Texture2D>> LoadIcon()
        {
            // A missing icon completes at once with a null asset, so callers must handle null;
            // background and profile are loaded without this check.
            if (!_mod.HasTexture(_iconTexture))
                return Async<IRefCountedAsset<Texture2D>>.MakePrecompleted(null);
            return LoadTexture(_iconTexture);
        }
        
        public Async<IRefCountedAsset<Texture2D>> LoadTexture(string fileName)
        {
            // Every campaign texture is loaded compressed, without mipmaps, clamped at the edges
            // and bilinear filtered.
            var settings = new ModTextureSettings
            {
                useCompression = true,
                useMipMaps     = false,
                wrapMode       = TextureWrapMode.Clamp,
                filterMode     = FilterMode.Bilinear,
            };

            // The loaded texture is wrapped in a WeakAssetReference so it satisfies the
            // IRefCountedAsset type the campaign interface returns.
            return Async.FromUniTask<IRefCountedAsset<Texture2D>>(async () => new WeakAssetReference<Texture2D>(await _mod.LoadTexture(fileName, settings)));
        }

        public Async<IRefCountedAsset<Sprite>> LoadSprite(string fileName)
        {
            return Async.FromUniTask<IRefCountedAsset<Sprite>>(async () => new WeakAssetReference<Sprite>(await _mod.LoadSprite(fileName)));
        }

        public Async<string> LoadCreditsJson()
        {
            if (string.IsNullOrEmpty(_creditsJson) || !_mod.HasText(".json", _creditsJson))
                return Async<string>.MakePrecompleted(Resources.Load<TextAsset>("Credits").text);
            return Async.FromUniTask(_mod.LoadText(".json", _creditsJson));
        }

        public IMod GetMod()
        {
            return _mod;
        }
    }
}
