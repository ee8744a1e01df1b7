/*
 * Converts FrequencyKind to and from JSON strings. "weekly" or "Weekly" both read as WEEKLY, and
 * text that does not parse, including a JSON null, throws a JsonException that names the value.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class FrequencyKindConverter : JsonConverter<FrequencyKind>
    {
        public override FrequencyKind Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string value = reader.GetString();
            if (Enum.TryParse(value, true, out FrequencyKind result))
            {
                return result;
            }
            throw new JsonException($"Invalid value '{value}' for FrequencyKind.");
        }

        public override void Write(Utf8JsonWriter writer, FrequencyKind value, JsonSerializerOptions options)
        {
            // The member names are already upper case, so the written text is "DAILY" or "WEEKLY"
            // unchanged.
            writer.WriteStringValue(value.ToString().ToUpper());
        }
    }
}
