/*
 * Tags a mod gains as resolvers find each kind of content.
 */
namespace SongsOfConquest.Mods
{
    public enum ModTags
    {
        Unknown,
        Campaign,
        Wielder,
        RandomMap,
        Language,
        GameConfig,
    }
}
