/*
 * Wraps a DateTimeOffset parsed from ISO 8601 style text and orders and compares instances by that
 * instant. Unparsable input leaves default(DateTimeOffset), which equals Null.
 */
using System;
using System.Globalization;
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    public sealed class Iso8601 : ComparableType
    {
        private readonly DateTimeOffset timeStamp;

        [JsonConstructor]
        public Iso8601(string timeStamp)
        {
            Ensure.That(timeStamp, nameof(timeStamp)).IsNotNull();

            // Uses the current culture (null provider), whereas the static TryParse and Parse use
            // the invariant culture. The implicit conversion goes through this constructor, so a
            // null string throws.
            DateTimeOffset.TryParse(timeStamp, null, DateTimeStyles.RoundtripKind, out var result);
            this.timeStamp = result;
        }

        public Iso8601(DateTimeOffset timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        public static Iso8601 Null { get; } = new Iso8601(new DateTimeOffset());

        public static implicit operator Iso8601(string timeStampString)
        {
            return new Iso8601(timeStampString);
        }

        public static Iso8601 Parse(string timeStamp)
        {
            TryParse(timeStamp, out var result);
            return result;
        }

        public static bool TryParse(string timeString, out Iso8601 timeStamp)
        {
            var status = DateTimeOffset.TryParse(
                timeString, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind, out var result);

            // On failure the result is the shared Null instance, so equality with Null holds by
            // reference as well as by value.
            timeStamp = status ? new Iso8601(result) : Null;
            return status;
        }

        protected override int ComparesTo(object obj)
        {
            var other = obj as Iso8601;

            // By convention any object compares greater than null
            if (other is null)
                return 1;

            // DateTimeOffset compares the UTC instant, so two stamps naming the same moment with
            // different offsets compare equal. EqualsTo and the hash code agree with that.
            return ReferenceEquals(this, other) ? 0 : timeStamp.CompareTo(other.timeStamp);
        }

        protected override bool EqualsTo(object obj)
        {
            return obj is Iso8601 other && timeStamp.Equals(other.timeStamp);
        }

        protected override int ToHashCode()
        {
            return timeStamp.GetHashCode();
        }
    }
}
