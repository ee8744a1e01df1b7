/*
 * Newtonsoft converter that writes DateTimeOffset values as round-trip ISO 8601 text in UTC, and
 * reads date text as UTC when the text gives no offset.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class IsoUtcDateTimeOffsetConverter : IsoDateTimeConverter
    {
        public IsoUtcDateTimeOffsetConverter()
        {
            DateTimeFormat = "o";
            DateTimeStyles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dateTimeOffset = (DateTimeOffset)value;
            // Passing UtcDateTime yields a Z-suffixed value; for example, 10:00+02:00 is written
            // as 08:00Z.
            base.WriteJson(writer, dateTimeOffset.UtcDateTime, serializer);
        }
    }
}
