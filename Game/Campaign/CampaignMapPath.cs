/*
 * Describes where a campaign map leads: a path holds up to three neighbouring entries, and each
 * entry wraps one path string. Both types are set in their constructors and have no setters
 * afterwards.
 */
namespace SongsOfConquest.Common.Campaign
{
    public interface ICampaignMapPath
    {
        CampaignMapPathEntry Previous { get; }
        CampaignMapPathEntry Next { get; }
        CampaignMapPathEntry Alternative { get; }
    }

    /// <summary>
    /// The maps around a campaign map; an entry is null where there is none.
    /// </summary>
    public class CampaignMapPath : ICampaignMapPath
    {
        public CampaignMapPathEntry Previous { get; }
        public CampaignMapPathEntry Next { get; }
        public CampaignMapPathEntry Alternative { get; }

        public CampaignMapPath(CampaignMapPathEntry previous, CampaignMapPathEntry next, CampaignMapPathEntry alternative)
        {
            Previous = previous;
            Next = next;
            Alternative = alternative;
        }
    }

    /// <summary>
    /// Wraps one map path string; the constructor stores it as given, with no check for null or
    /// empty.
    /// </summary>
    public class CampaignMapPathEntry
    {
        public string Path { get; }

        public CampaignMapPathEntry(string path)
        {
            Path = path;
        }
    }
}
