/*
 * Converts TimezoneKind to and from JSON strings. "utc" or "Local" parse case-insensitively, and
 * any other text, including a JSON null, throws a JsonException showing the value.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class TimezoneKindConverter : JsonConverter<TimezoneKind>
    {
        public override TimezoneKind Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string value = reader.GetString();
            if (Enum.TryParse(value, true, out TimezoneKind result))
            {
                return result;
            }
            throw new JsonException($"Invalid value '{value}' for TimezoneKind.");
        }
        
        public override void Write(Utf8JsonWriter writer, TimezoneKind value, JsonSerializerOptions options)
        {
            // The names are already upper case, so the written text is "LOCAL" or "UTC".
            writer.WriteStringValue(value.ToString().ToUpper());
        }
    }
}
