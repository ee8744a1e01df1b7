using System;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.Utilities
{
    /// <summary>
    /// <see cref="JsonConverter"/> for Enums type properties to Serialize/Deserialize properties in UPPER_SNAKE_CASE
    /// </summary>
    public class NewtonSoftUpperSnakeCaseConverter : JsonConverter<string>
    {
        /// <inheritdoc />
        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A JSON null leaves reader.Value null and yields null; non-string tokens are
            // cased from their text form.
            return reader.Value?.ToString().ToSnakeCase(true);
        }

        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
        {
            // The value is re-cased on write too, so round-tripping any input gives its
            // UPPER_SNAKE_CASE form.
            writer.WriteValue(value.ToSnakeCase(true));
        }
    }
}
