/*
 * Thin wrapper over Json.NET. Without passed settings, serialization writes indented output that
 * omits null members, and deserialization uses Json.NET's defaults.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Common.Serializer
{
    public class JsonSerializer : ISerializer
    {
        public string Serialize<T>(T value, JsonSerializerSettings settings = null)
        {
            // Passed settings replace these defaults entirely, so nulls are written unless those
            // settings also ignore them.
            return settings != null ? JsonConvert.SerializeObject(value, settings) : JsonConvert.SerializeObject(value, new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        public T Deserialize<T>(string json, JsonSerializerSettings settings = null)
        {
            return settings != null ? JsonConvert.DeserializeObject<T>(json, settings) : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
