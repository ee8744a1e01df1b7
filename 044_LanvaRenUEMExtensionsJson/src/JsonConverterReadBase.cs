/*
 * Base for converters that read any JSON token as text. Read turns the token into a string and
 * passes it to the abstract Parse; writing is left to each subclass.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public abstract class JsonConverterReadBase<T> : JsonConverter<T>
    {
        internal abstract T Parse(string value);

        public override T Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // TryParseValue consumes the whole value. For a single token the reader stays on it.
            // For an object or array, the reader ends on the closing token, so those take the
            // raw-text branch.
            if (JsonDocument.TryParseValue(ref reader, out var parsedResult))
            {
                using var document = parsedResult;
                string value = string.Empty;

                if (reader.TokenType == JsonTokenType.String)
                {
                    value = parsedResult.RootElement.GetString();
                }
                else if (reader.TokenType == JsonTokenType.Null)
                {
                    value = null;
                }
                else
                {
                    // Numbers and booleans arrive as raw text, such as 12.5 or true. Objects and
                    // arrays arrive as their full JSON.
                    value = parsedResult.RootElement.GetRawText();
                }

                return Parse(value);
            }

            return default;
        }
    }
}
