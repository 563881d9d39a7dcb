/*
 * Names the content profiles that campaigns and their maps declare.
 */
namespace SongsOfConquest
{
    public enum ContentProfileType
    {
        SoC,
        Full,
    }
}
