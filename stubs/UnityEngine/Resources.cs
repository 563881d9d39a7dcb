// Stand-in for the engine's Resources (UnityEngine): reads the output's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// A TextAsset is the text of path.*; any other asset is path.json, filled as the engine does.
    /// </summary>
    public static class Resources
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new StringEnumConverter(), new ReferenceConverter() },
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// Each call builds a new object; Unity returns the same object for a path that is already
        /// loaded.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            var fullPath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var file = type == typeof(TextAsset)
                ? Directory.GetFiles(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath) + ".*").FirstOrDefault()
                : fullPath + ".json";
            if (!File.Exists(file))
            {
                return null;
            }
            var asset = type == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Activator.CreateInstance(type, true);
            if (!(asset is TextAsset))
            {
                JsonConvert.PopulateObject(File.ReadAllText(file), asset, _settings);
            }
            asset.name = Path.GetFileName(path);
            return asset;
        }

        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (var type = objectType; type != null; type = type.BaseType)
                {
                    fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(field => field.IsPublic || field.IsDefined(typeof(SerializeField))));
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // Readonly fields are filled too here; Unity's serializer skips readonly fields.
                property.Writable = true;
                return property;
            }
        }

        private sealed class ReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.Value is string path ? Load(path, objectType) : null;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
