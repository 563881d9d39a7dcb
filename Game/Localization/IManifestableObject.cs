/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace SongsOfConquest.Common.Utilities
{
    public interface IManifestableObject
    {
    }
}
