/*
 * Reads DateTimeOffset from round-trip text first, then from the reader's own parser, and writes
 * it as UTC round-trip text.
 */
using System;
using System.Globalization;
using System.Text.Json;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class Iso8601DateTimeOffsetConverter : DateTimeConverterBase<DateTimeOffset>
    {
        public Iso8601DateTimeOffsetConverter() : base(new[] { "O" }, "O") { }

        protected override DateTimeOffset OnReadGivenDate(ref Utf8JsonReader reader)
            => reader.GetDateTimeOffset();

        /// <summary>
        /// UtcDateTime has Kind Utc, so "O" writes a trailing Z and the original offset is dropped.
        /// A value at 10:00+02:00 is written as 08:00Z.
        /// </summary>
        protected override string OnWriteDate(DateTimeOffset value)
            => value.UtcDateTime.ToString(WriteFormat);

        protected override bool OnTryReadCustomDate(string dateString, out DateTimeOffset dateTime)
            => DateTimeOffset.TryParseExact(dateString, ReadFormats, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime);
    }
}
