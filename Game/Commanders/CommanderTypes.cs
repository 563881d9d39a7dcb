/*
 * Enumerations for commanders: where one may be used, its class, which portrait to load, and the
 * moments that can play custom audio.
 */
namespace SongsOfConquest.Common.Gamestate.Commander
{
    public enum CommanderUsageType
    {
        Everywhere,
        CampaignOnly
    }

    public enum CommanderClassType
    {
        Warrior,
        Mage
    }

    public enum CommanderPortraitType
    {
        Default
    }

    public enum CommanderCustomAudio
    {
        Selection,
        Deselection,
        Death,
        Store,
        Eject,
        Trade,
        Spawn,
        Revive
    }
}
