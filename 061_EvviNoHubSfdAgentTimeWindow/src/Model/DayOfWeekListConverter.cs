/*
 * Converts a JSON array of weekday names to a List<DayOfWeek> and back. Names are matched
 * case-insensitively on read and written in upper case, so Monday is written as "MONDAY" and reads
 * back as Monday.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class DayOfWeekListConverter : JsonConverter<List<DayOfWeek>>
    {
        public override List<DayOfWeek> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartArray)
            {
                throw new JsonException("Expected start of array.");
            }

            var result = new List<DayOfWeek>();
            // Advances one token at a time: it returns at the closing bracket, parses each string
            // element and passes over tokens of other kinds, such as numbers or nulls. Running out
            // of input falls through to the "Expected end of array." error.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                {
                    return result;
                }
                if (reader.TokenType == JsonTokenType.String)
                {
                    string value = reader.GetString();
                    // Enum.TryParse also accepts numeric text such as "1", so a number written as
                    // a string is taken as that weekday value.
                    if (Enum.TryParse(value, true, out DayOfWeek dow))
                    {
                        result.Add(dow);
                    }
                    else
                    {
                        throw new JsonException($"Invalid DayOfWeek value: {value}");
                    }
                }
            }
            throw new JsonException("Expected end of array.");
        }

        public override void Write(Utf8JsonWriter writer, List<DayOfWeek> value, JsonSerializerOptions options)
        {
            writer.WriteStartArray();
            // A null list is written as an empty array, so reading it back gives an empty list
            // rather than null.
            if (value != null)
            {
                foreach (var day in value)
                {
                    writer.WriteStringValue(day.ToString().ToUpperInvariant());
                }
            }
            writer.WriteEndArray();
        }
    }
}
