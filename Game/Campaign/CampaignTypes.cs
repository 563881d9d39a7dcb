/*
 * Enumerations that name a campaign's kind and what a campaign map carries over: commanders,
 * artifacts and troops.
 */
namespace SongsOfConquest.Common.Campaign
{
    public enum CampaignType
    {
        Mod,
    }

    public enum CampaignWielderTransferType
    {
        None,
        Certain,
    }

    public enum CampaignArtifactTransferType
    {
        None,
    }

    public enum CampaignTroopTransferType
    {
        All,
    }
}
