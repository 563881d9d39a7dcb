/*
 * Names the factions; LocalCommanderDefinition uses the int value of this enum as its
 * FactionIndex.
 */
namespace SongsOfConquest
{
    public enum FactionTypes
    {
        Arleon,
        Corpses,
        Sandmakers
    }
}
