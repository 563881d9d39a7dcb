/*
 * Contract for a campaign: its texts, faction, list of map definitions, credits flag and content
 * profile. It also has loaders that deliver its art and credits through Async results, with
 * textures and sprites wrapped as ref-counted assets, and GetMod returns the mod that owns it.
 */
using System.Collections.Generic;
using Fennelia.Utilities;
using ModManagement;
using UnityEngine;

namespace SongsOfConquest.Common.Campaign
{
    public interface ICampaignDefinition
    {
        CampaignType Type { get; }
        string Identifier { get; }
        FactionTypes Faction { get; }
        string Title { get; }
        string SubTitle { get; }
        string Description { get; }
        string Callout { get; }
        bool HasCredits { get; }
        List<ICampaignMapDefinition> Maps { get; }
        string IntroVideo { get; }
        ContentProfileType ContentProfile { get; }
        Async<IRefCountedAsset<Texture2D>> LoadBackground();
        Async<IRefCountedAsset<Texture2D>> LoadProfile();
        Async<IRefCountedAsset<Texture2D>> LoadIcon();
        /// <summary>
        /// Loads any texture by file name, unlike the three fixed loaders above.
        /// </summary>
        Async<IRefCountedAsset<Texture2D>> LoadTexture(string fileName);
        Async<IRefCountedAsset<Sprite>> LoadSprite(string fileName);
        Async<string> LoadCreditsJson();
        IMod GetMod();
    }
}
