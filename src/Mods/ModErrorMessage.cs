/*
 * Pairs a mod name with one error message about it.
 */
namespace SongsOfConquest.Mods
{
    public struct ModErrorMessage
    {
        public string modName;
        public string message;
    }
}
