/*
 * Reads and writes DateTime values as plain calendar dates in the fixed year-month-day pattern,
 * using the invariant culture. A read value is midnight of that day, and a written value loses any
 * time of day and its Kind.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class DateOnlyConverter : JsonConverter<DateTime>
    {
        private const string Format = "yyyy-MM-dd";

        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string value = reader.GetString();

            // TryParseExact rejects extra text, an unpadded one-digit month or day, and days that
            // do not exist. DateTimeStyles.None leaves the result with Kind Unspecified.
            if (DateTime.TryParseExact(value, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            throw new JsonException($"Invalid date format: {value}. Expected format is {Format}.");
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
        }
    }
}
