using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.Utilities
{
    /// <summary>
    /// Converts string values to UPPER_SNAKE_CASE.
    /// </summary>
    /// <remarks>
    /// Can be used for handling enums in json payload to be serialized/deserialized in UPPER_SNAKE_CASE.
    /// </remarks>
    internal class SystemTextJsonUpperSnakeCaseConverter : JsonConverter<string>
    {
        /// <inheritdoc />
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // GetString returns null for a JSON null token; the case conversion is then called on
            // null.
            return reader.GetString().ToSnakeCase(true);
        }

        /// <inheritdoc />
        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            // Values are normalised on both read and write, so stored and emitted forms match.
            writer.WriteStringValue(value.ToSnakeCase(true));
        }
    }
}
