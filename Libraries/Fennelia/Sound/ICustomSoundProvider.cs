/*
 * Collects mod sounds by key with their loaders, and drops them all on clear.
 */
namespace Fennelia.Sound
{
    public interface ICustomSoundProvider
    {
        void AddModAudio(string key, ICustomSoundLoader loader);
        void ClearModAudio();
    }
}
