/*
 * Marker interface, with no members, for the layers that a sprite animator returns by name.
 */
namespace SongsOfConquest.Client.View.Sprites
{
    public interface ISpriteLayer
    {
    }
}
