using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Fennelia.GameConfig
{
    /// <summary>
    /// The game's config values from the "GameConfig" resource, with each applied mod's JSON laid
    /// over them in turn: objects merge key by key, any other value (arrays too) is replaced.
    /// </summary>
    public class GameConfig : IGameConfig
    {
        private readonly JObject _baseValues;
        private JObject _values;

        public GameConfig()
        {
            _baseValues = JObject.Parse(Resources.Load<TextAsset>("GameConfig").text);
            _values = (JObject)_baseValues.DeepClone();
        }

        public void ApplyMod(string modName, string json) => _values.Merge(JObject.Parse(json), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });

        public void ClearMods() => _values = (JObject)_baseValues.DeepClone();

        public JToken GetValue(string key) => _values[key];
    }
}
