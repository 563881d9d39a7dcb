using System.Linq;
using Newtonsoft.Json.Linq;

namespace Fennelia.Utilities
{
    public static class JsonExtensions
    {
        public static T TryGetValue<T>(this JToken token, string key, T defaultValue)
        {
            var value = token[key];
            return value == null ? defaultValue : value.Value<T>();
        }

        /// <summary>
        /// False when the key is absent; otherwise values holds the entries of its array.
        /// </summary>
        public static bool TryGetValues<T>(this JToken token, string key, out T[] values)
        {
            values = token[key]?.Values<T>().ToArray();
            return values != null;
        }
    }
}
