/*
 * Lets a mod's JSON be applied to the game config, and lets all such changes be cleared.
 */
namespace Fennelia.GameConfig
{
    public interface IGameConfig
    {
        void ApplyMod(string modName, string json);
        void ClearMods();
    }
}
