/*
 * Reads booleans for System.Text.Json from either JSON literals or quoted text, and always writes
 * them back as literals.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Converters
{
    /// <summary>
    /// Represent Boolean Json Converter
    /// </summary>
    public class BooleanJsonConverter : JsonConverter<bool>
    {
        public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                // Quoted text goes through bool.TryParse, so "true" and "FALSE" are accepted in
                // any case while "yes" or "1" throws JsonException naming the value.
                case JsonTokenType.String:
                    {
                        var value = reader.GetString();
                        if (bool.TryParse(value, out bool result))
                        {
                            return result;
                        }

                        throw new JsonException($"Unable to convert \"{value}\" to boolean.");
                    }
                // Numbers, null and any other token type throw JsonException naming the token.
                default:
                    throw new JsonException(string.Format("Unexpected token type '{0}' when parsing boolean.", reader.TokenType));
            }
        }

        public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
        {
            writer.WriteBooleanValue(value);
        }
    }
}
