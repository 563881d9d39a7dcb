using System.Collections.Generic;

namespace Fennelia.Sound
{
    /// <summary>
    /// Keeps one loader per key; a later mod's clip replaces an earlier one with the same key.
    /// </summary>
    public class CustomSoundProvider : ICustomSoundProvider
    {
        private readonly Dictionary<string, ICustomSoundLoader> _modAudio = new Dictionary<string, ICustomSoundLoader>();

        public void AddModAudio(string key, ICustomSoundLoader loader) => _modAudio[key] = loader;

        public void ClearModAudio() => _modAudio.Clear();

        public bool TryGetModAudio(string key, out ICustomSoundLoader loader) => _modAudio.TryGetValue(key, out loader);
    }
}
