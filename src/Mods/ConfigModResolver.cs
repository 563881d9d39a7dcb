/*
 * Applies a mod's JSON as game config under the mod's name and tags the mod as a game-config mod,
 * reporting no errors. Clear hands off to the config's ClearMods.
 */
using Fennelia.GameConfig;
using ModManagement;
using Newtonsoft.Json.Linq;

namespace SongsOfConquest.Mods
{ 
    public class ConfigModResolver {
        private readonly IGameConfig _gameConfig;

        public ConfigModResolver(IGameConfig gameConfig)
        {
            _gameConfig = gameConfig;
        }

        public ModErrorMessage[] Resolve(IMod mod, JToken json) {
            _gameConfig.ApplyMod(mod.name, json.ToString());
            mod.AddTag(ModTags.GameConfig);
            
            return System.Array.Empty<ModErrorMessage>();
        }

        public void Clear() => _gameConfig.ClearMods();
    }
}
