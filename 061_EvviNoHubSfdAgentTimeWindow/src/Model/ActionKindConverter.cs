/*
 * Maps ActionKind to and from JSON strings. Reading is case-insensitive, so "configure" and
 * "Configure" both give Configure, and writing emits the upper-case name, such as "CONFIGURE",
 * which reads back to the same member.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class ActionKindConverter : JsonConverter<ActionKind>
    {
        public override ActionKind Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string value = reader.GetString();
            if (Enum.TryParse(value, true, out ActionKind result))
            {
                return result;
            }
            // A JSON null reaches TryParse as a null string and fails, so it also ends up here
            // with an empty value in the message.
            throw new JsonException($"Invalid ActionKind value: {value}");
        }

        public override void Write(Utf8JsonWriter writer, ActionKind value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString().ToUpperInvariant());
        }
    }
}
