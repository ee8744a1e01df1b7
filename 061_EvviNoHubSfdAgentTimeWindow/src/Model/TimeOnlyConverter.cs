/*
 * Keeps a time of day as minutes after midnight in an int. Read turns "HH:mm" text into hour * 60
 * + minute, and Write turns the minutes back into zero-padded "HH:mm" text.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class TimeOnlyConverter : JsonConverter<int>
    {
        public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var value = reader.GetString();

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new JsonException("Invalid time format: null or empty. Expected format is HH:mm.");
            }

            // Trim whitespace
            value = value.Trim();

            // Split by ':'
            var parts = value.Split(':');
            // Exactly one colon is required, so text with seconds such as "07:30:00" is rejected.
            // One-digit parts still pass, so "7:5" reads as 7 * 60 + 5 = 425.
            if (parts.Length != 2)
            {
                throw new JsonException($"Invalid time format: {value}. Expected format is HH:mm.");
            }

            // Validate and convert numeric segments
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var hour) ||
                !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var minute))
            {
                // NumberStyles.None accepts digits only, so a sign or an inner space, as in
                // "-1:00" or "07: 30", ends here.
                throw new JsonException($"Invalid numeric values in time: {value}. Expected format is HH:mm with numeric hour and minute.");
            }

            // Range checks
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59)
            {
                throw new JsonException($"Time components out of range: {value}. Hour must be 0-23, minute 0-59.");
            }

            // For example, "23:59" gives 23 * 60 + 59 = 1439, the largest value Read can return.
            return hour * 60 + minute;
        }

        public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
        {
            // The modulo 24 wraps values beyond one day: 1500 minutes gives hour 25 % 24 = 1 and
            // minute 0, written as "01:00".
            int hour = (value / 60) % 24;
            int minute = value % 60;
            writer.WriteStringValue(string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}", hour, minute));
        }
    }
}
