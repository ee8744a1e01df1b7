/*
 * Shared read and write logic for date converters. Subclasses supply the formats and three hooks,
 * and Read chooses between the hooks by token type. A null token gives default, and a string is
 * first offered to the custom-format hook. An object is searched for its first string property.
 * Anything else, including a string that no custom format accepts, falls to the given-date hook.
 * Write emits the hook's text as a JSON string.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public abstract class DateTimeConverterBase<T> : JsonConverter<T>
    {
        /// <summary>
        /// The format array is kept as given: ReadFormats lists every exact pattern the custom hook
        /// may try, and WriteFormat is the single pattern used for output.
        /// </summary>
        protected DateTimeConverterBase(string[] readFormats, string writeFormat)
        {
            ReadFormats = readFormats;
            WriteFormat = writeFormat;
        }
        protected string[] ReadFormats { get; }
        protected string WriteFormat { get; }
        protected abstract bool OnTryReadCustomDate(string dateString, out T dateTime);
        protected abstract T OnReadGivenDate(ref Utf8JsonReader reader);
        protected abstract string OnWriteDate(T value);

        public override T Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return default;
            }
            // A string that the custom hook rejects is not refused here; control drops through to
            // OnReadGivenDate with the reader still on that string.
            if (reader.TokenType == JsonTokenType.String && OnTryReadCustomDate(reader.GetString(), out var d))
            {
                return d;
            }
            if (reader.TokenType == JsonTokenType.StartObject)
            {
                // This consumes the whole object, so the date is read from its first string value
                // as that string alone would be, and the given-date reader is not run with the
                // reader on the object's end token.
                using var jsonDocument = JsonDocument.ParseValue(ref reader);
                var jsonElement = jsonDocument.RootElement;
                foreach (var property in jsonElement.EnumerateObject())
                {
                    if (property.Value.ValueKind == JsonValueKind.String)
                    {
                        // The raw text keeps its quotes, so the new reader's first token is a
                        // String and the recursive Read takes the custom-format path. For
                        // {"a":1,"b":"text"}, the number is skipped and "text" is read.
                        var valueReader = new Utf8JsonReader(Encoding.UTF8.GetBytes(property.Value.GetRawText()));
                        valueReader.Read();
                        return Read(ref valueReader, typeToConvert, options);
                    }
                }
                throw new JsonException("The object holds no value that can be read as a date.");
            }
            return OnReadGivenDate(ref reader);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            => writer.WriteStringValue(OnWriteDate(value));
    }
}
