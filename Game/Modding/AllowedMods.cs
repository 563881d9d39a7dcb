/*
 * Levels of mod permission, from no mods to all mods.
 */
namespace SongsOfConquest.Modding
{
    public enum AllowedMods
    {
        None,
        NoGameplay,
        Activated,
        All,
    }
}
