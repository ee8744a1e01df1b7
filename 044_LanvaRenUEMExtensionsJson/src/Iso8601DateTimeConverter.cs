/*
 * Reads DateTime from text in any of three exact patterns: round-trip ISO 8601, an RFC 1123-style
 * GMT form, or a space-separated date and time. Writes round-trip text in UTC.
 */
using System;
using System.Globalization;
using System.Text.Json;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class Iso8601DateTimeConverter : DateTimeConverterBase<DateTime>
    {
        public Iso8601DateTimeConverter() : base(new[] { "O", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "yyyy-MM-dd HH:mm:ss" }, "O")
        {
        }

        protected override bool OnTryReadCustomDate(string dateString, out DateTime dateTime)
        {
            // RoundtripKind keeps a trailing Z or an offset as the Kind. The GMT and
            // space-separated forms carry no zone, so they reach the Unspecified branch below.
            if (DateTime.TryParseExact(dateString, ReadFormats, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime))
            {
                // Results are normalised to UTC; text with no zone is read as UTC.
                dateTime = (dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime).ToUniversalTime();
                return true;
            }

            return false;
        }

        protected override DateTime OnReadGivenDate(ref Utf8JsonReader reader)
            => reader.GetDateTime();

        /// <summary>
        /// ToUniversalTime treats Local and Unspecified kinds as local time. An Unspecified value
        /// is therefore shifted by the machine's offset before the "O" text gets its trailing Z.
        /// </summary>
        protected override string OnWriteDate(DateTime value)
            => value.ToUniversalTime().ToString(WriteFormat);
    }
}
