/*
 * Keeps the campaigns that mods add, keyed by identifier. ModCampaigns exposes the same table
 * read-only rather than a copy, so later adds and clears show through it.
 */
using System.Collections.Generic;

namespace SongsOfConquest.Common.Campaign
{
    public interface ICampaignManifest
    {
        void AddModCampaign(string identifier, ICampaignDefinition definition);
        void ClearAllModCampaigns();
    }

    public class CampaignManifest : ICampaignManifest
    {
        private readonly Dictionary<string, ICampaignDefinition> _modCampaigns = new Dictionary<string, ICampaignDefinition>();

        public IReadOnlyDictionary<string, ICampaignDefinition> ModCampaigns => _modCampaigns;

        /// <summary>
        /// A campaign added again under the same identifier replaces the earlier one.
        /// </summary>
        public void AddModCampaign(string identifier, ICampaignDefinition definition)
        {
            _modCampaigns[identifier] = definition;
        }

        public void ClearAllModCampaigns()
        {
            // Only mod campaigns are held here, so this leaves the manifest empty.
            _modCampaigns.Clear();
        }
    }
}
