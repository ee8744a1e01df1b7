/*
 * Serializes dictionaries whose keys are not plain strings. Each key's own JSON is written as the
 * property name and read back with the serializer. Read walks the object token by token and
 * deserializes each name to TKey and each value to TValue with the caller's options. Write does
 * the reverse, so keys round-trip through whatever converters handle TKey elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class JsonDictionaryConverter<TDictionary, TKey, TValue> : JsonConverter<TDictionary>
        where TDictionary : IDictionary<TKey, TValue>, new()
    {
        public override TDictionary Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // Read must start on the opening brace. The loop then expects alternating names and
            // values until the matching EndObject.
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"Invalid token type: {reader.TokenType}.");
            }

            var dictionary = new TDictionary();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return dictionary;
                }

                // A name that looks like JSON (quoted, array or object) is parsed as-is; any other
                // name is quoted first, so abc becomes "abc".
                // If the quoted form does not parse, the bare name is parsed as JSON, as a number
                // key such as 1.5 is written without quotes.
                var propertyName = reader.GetString() ?? string.Empty;
                var formattedJson = GetFormattedJson(propertyName);
                TKey deserializedKey;
                // The retry runs only when quoting changed the text, which GetFormattedJson
                // signals by returning the same reference. A name that already starts with a
                // quote, bracket or brace gets no second attempt, so its error propagates.
                try
                {
                    deserializedKey = JsonSerializer.Deserialize<TKey>(formattedJson, options);
                }
                catch (JsonException) when (!ReferenceEquals(formattedJson, propertyName))
                {
                    deserializedKey = JsonSerializer.Deserialize<TKey>(propertyName, options);
                }
                // A key that deserializes to null is rejected. For example, the name null for a
                // class key fails as "null" and then yields null on the bare retry.
                if (deserializedKey is null)
                {
                    throw new JsonException("Deserialized key cannot be null.");
                }

                // Moves from the property name to the start of its value. Deserialize consumes the
                // whole value and leaves the reader on its last token, ready for the next Read in
                // the loop.
                reader.Read();

                var value = JsonSerializer.Deserialize<TValue>(ref reader, options);

                // Add throws on a duplicate key, so an object that names the same key twice fails
                // instead of the later value winning.
                dictionary.Add(deserializedKey, value);
            }

            // Reached only when the input runs out before the closing brace.
            throw new JsonException("Unexpected end when reading dictionary.");
        }

        public override void Write(
            Utf8JsonWriter writer,
            TDictionary value,
            JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            foreach (var pair in value)
            {
                // The key's full JSON becomes the name. A key that serializes to {"id":1} is
                // written as an escaped string; on read, GetString unescapes it, and because it
                // starts with a brace it is parsed unchanged.
                var serializedKey = JsonSerializer.Serialize(pair.Key, options);
                if (serializedKey is null)
                {
                    throw new JsonException("Serialized key cannot be null.");
                }

                writer.WritePropertyName(serializedKey);

                JsonSerializer.Serialize(writer, pair.Value, options);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Only the first character is checked. Any name that does not start with a quote, bracket
        /// or brace is wrapped in quotes, so 42 becomes "42" before the first parse attempt.
        /// </summary>
        private static string GetFormattedJson(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new JsonException("Key cannot be null or empty.");
            }

            char firstCharacter = value[0];
            switch (firstCharacter)
            {
                case '"':
                case '[':
                case '{':
                    return value;
            }

            return $"\"{value}\"";
        }
    }
}
