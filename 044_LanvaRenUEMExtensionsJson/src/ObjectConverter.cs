/*
 * Maps JSON read as object to plain CLR values, and writes objects by their runtime type. Read
 * parses the whole value into a document, and ReadElement walks it recursively. Date-like strings
 * become UTC DateTimeOffset, integers that fit a long become long, and other numbers become
 * double. Objects become Dictionary<string, object> and arrays become List<object>. Write first
 * turns a dictionary keyed by LowerSnakeCasedString into one keyed by the key text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class ObjectConverter : JsonConverter<object>
    {
        public override object Read(
            ref Utf8JsonReader reader,
            System.Type typeToConvert,
            JsonSerializerOptions options)
        {
            // ParseValue consumes the entire value, leaving the reader on its last token, as a
            // converter's Read must.
            using var jsonElement = JsonDocument.ParseValue(ref reader);
            var root = jsonElement.RootElement;

            return ReadElement(root, options);
        }

        public override void Write(
            Utf8JsonWriter writer,
            object value,
            JsonSerializerOptions options)
        {
            var objectToSerialize = value;
            // Only this exact dictionary type is rewritten. Its keys are replaced by their
            // ToString text so they become plain string property names.
            if (value is Dictionary<LowerSnakeCasedString, object> dic)
            {
                var dicClr = new Dictionary<string, object>();
                foreach (var item in dic)
                {
                    var key = item.Key.ToString();
                    dicClr[key] = item.Value;
                }
                objectToSerialize = dicClr;
            }
            // GetType() makes the serializer use the runtime type's contract rather than object's.
            // Nested object-typed values still come back through this converter.
            JsonSerializer.Serialize(writer, objectToSerialize, objectToSerialize.GetType(), options);
        }

        private object ReadElement(JsonElement element, JsonSerializerOptions options)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: {
                    var str = element.GetString();
                    // Both checks must pass. TryGetDateTimeOffset accepts only ISO 8601-style
                    // text. The second parse, which assumes UTC for text with no zone, supplies
                    // the value used below.
                    if (element.TryGetDateTimeOffset(out _) && DateTimeOffset.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var x))
                    {
                        // A non-zero offset is folded into UTC: 10:00+02:00 becomes 08:00 with
                        // offset zero.
                        if (x.Offset != TimeSpan.Zero)
                        {
                            return new DateTimeOffset(x.UtcDateTime);
                        }
                        // The value is rebuilt from a UTC-kind DateTime, which keeps the same
                        // clock time with offset zero.
                        if (x.DateTime.Kind == DateTimeKind.Unspecified)
                        {
                            return new DateTimeOffset(DateTime.SpecifyKind(x.DateTime, DateTimeKind.Utc));
                        }
                        return x;
                    }
                    // Strings that are not dates stay strings.
                    return str;
                }

                case JsonValueKind.Number:
                    // Whole numbers within the long range become long, so 3 reads as 3L. Values
                    // such as 3.0, 1e3, or integers beyond the long range become double.
                    if (element.TryGetInt64(out long l))
                    {
                        return l;
                    }

                    return element.GetDouble();

                case JsonValueKind.False:
                    return false;

                case JsonValueKind.True:
                    return true;

                case JsonValueKind.Null:
                    // This returns a real null; the ! only silences the nullability check.
                    return null!;

                case JsonValueKind.Object:
                    // Duplicate property names in one object make ToDictionary throw
                    // ArgumentException.
                    return element
                        .EnumerateObject()
                        .ToDictionary(e => e.Name, e => this.ReadElement(e.Value, options))!;

                case JsonValueKind.Array:
                    var list =  element
                        .EnumerateArray()
                        .Select(e => this.ReadElement(e, options))
                        .ToList();

                    return list!;

                default:
                    // The Undefined kind is returned as a cloned JsonElement, which stays valid
                    // after the document is disposed.
                    return element.Clone();
            }
        }
    }
}
