/*
 * Contract for one map of a campaign: its position, display name and identifier, its neighbours
 * through Paths, the maps it unlocks, its intro and outro videos, and its provider type and
 * content profile. The Transfer members set what carries into it: commanders, artifacts, troops,
 * bacterias, wallet and game variables.
 */
using System.Collections.Generic;
using SongsOfConquest.Server.Adventure.Map.Provider;
using UnityEngine;

namespace SongsOfConquest.Common.Campaign
{
    public interface ICampaignMapDefinition
    {
        Vector2 MapLocation { get; }
        string DisplayName { get; }
        string Identifier { get; }
        ICampaignMapPath Paths { get; }
        string CustomPortrait { get; }
        string WielderIdentifier { get; }
        int FrameLevel { get; }
        string IntroVideo { get; }
        string OutroVideo { get; }
        string[] UnlocksMaps { get; }
        CampaignWielderTransferType TransferWielder { get; }
        List<string> SpecificCommandersToTransfer { get; }
        CampaignArtifactTransferType TransferArtifacts { get; }
        CampaignTroopTransferType TransferTroops { get; }
        bool TransferBacterias { get; }
        bool TransferWallet { get; }
        MapProviderType Type { get; }
        ContentProfileType ContentProfile { get; }
        bool TransferGameVariables { get; }
    }
}
