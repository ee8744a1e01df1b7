/*
 * Base for System.Text.Json converters that read any JSON token as text and pass it to a
 * subclass's Parse method; writing is left to subclasses.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    public abstract class JsonConverterRead<T> : JsonConverter<T>
    {
        internal abstract T Parse(string value);

        /// <summary>
        /// With HandleNull set, null tokens also reach Read, so Parse receives the raw text "null"
        /// instead of the serializer returning default on its own.
        /// </summary>
        public override bool HandleNull => true;

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (JsonDocument.TryParseValue(ref reader, out JsonDocument document))
            {
                using var documentScope = document;
                string value = string.Empty;
                // String tokens arrive unescaped and without quotes, while numbers, literals,
                // objects and arrays arrive as raw JSON text, such as 42 or null.
                if (reader.TokenType == JsonTokenType.String)
                {
                    value = document.RootElement.GetString();
                }
                else
                {
                    value = document.RootElement.GetRawText();
                }

                return Parse(value);
            }

            return default;
        }
    }
}
