/*
 * Marker interface, with no members, for the action providers that a commander definition lists.
 */
namespace SongsOfConquest.Common.GameActions
{
    public interface IScriptableObjectActionProvider
    {
    }
}
