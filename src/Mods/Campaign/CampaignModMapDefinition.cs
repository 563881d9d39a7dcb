/*
 * Holds one map of a mod campaign. The resolver fills its settable fields from JSON: where the map
 * sits on the campaign screen, which wielder it uses, which maps it unlocks and what carries over
 * into it. Videos, provider type and content profile are fixed.
 */
using System;
using System.Collections.Generic;
using Fennelia.Utilities;
using ModManagement;
using SongsOfConquest.Common.Campaign;
using SongsOfConquest.Server.Adventure.Map.Provider;
using UnityEngine;

namespace SongsOfConquest.Mods.Campaign
{
    public class CampaignModMapDefinition : ICampaignMapDefinition
    {
        private readonly IMod _mod;

        public CampaignModMapDefinition(IMod mod)
        {
            _mod = mod;
        }

        public Vector2 MapLocation { get; set; }
        public string DisplayName { get; set; }
        public string Identifier { get; set; }
        public ICampaignMapPath Paths { get; set; }
        public string CustomPortrait { get; set; }
        public string WielderIdentifier { get; set; }
        public int FrameLevel { get; set; }
        /// <summary>
        /// Mod maps have no intro or outro video; both are always empty strings.
        /// </summary>
        public string IntroVideo => String.Empty;
        public string OutroVideo => String.Empty;
        public string[] UnlocksMaps { get; set; }
        public CampaignWielderTransferType TransferWielder { get; set; }
        public List<string> SpecificCommandersToTransfer { get; set; }
        public CampaignArtifactTransferType TransferArtifacts { get; set; }
        public CampaignTroopTransferType TransferTroops { get; set; }
        public bool TransferBacterias { get; set; }
        public bool TransferWallet { get; set; }
        /// <summary>
        /// Every mod map reports the adventure provider type and the SoC content profile.
        /// </summary>
        public MapProviderType Type => MapProviderType.Adventure;
        public ContentProfileType ContentProfile => ContentProfileType.SoC;
        public bool TransferGameVariables { get; set; }
    }
}
