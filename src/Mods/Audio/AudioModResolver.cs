/*
 * Registers each audio key a mod lists with the shared custom sound provider, each paired with a
 * loader that fetches that clip from the mod on demand; Clear drops every mod-registered sound.
 */
namespace SongsOfConquest.Mods.Audio
{
    using Fennelia.Sound;
    using ModManagement;

    public class AudioModResolver
    {
        private readonly ICustomSoundProvider _customSoundProvider;

        public AudioModResolver(ICustomSoundProvider customSoundProvider)
        {
            _customSoundProvider = customSoundProvider;
        }

        public void Clear()
        {
            _customSoundProvider.ClearModAudio();
        }

        public bool Resolve(IMod mod)
        {
            string[] list = mod.ListAudio();
            
            // A mod whose audio list is null or empty registers nothing, and Resolve reports
            // false.
            if (list == null || list.Length == 0)
                return false;
            
            foreach (var key in list)
                _customSoundProvider.AddModAudio(key, new ModSoundLoader(mod, key));

            return true;
        }
    }
}
