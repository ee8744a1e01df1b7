/*
 * Wraps a DateTimeOffset built from a count of Unix epoch seconds and orders and compares
 * instances by that instant. Text that is not a whole number becomes epoch zero, which is also
 * Null, so failed parses equal both Null and UnixEpoch(0).
 */
using System;
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    public sealed class UnixEpoch : ComparableType
    {
        private readonly DateTimeOffset timeStamp;

        [JsonConstructor]
        public UnixEpoch(string unixEpoch)
        {
            Ensure.That(unixEpoch, nameof(unixEpoch)).IsNotNull();

            // The string is read with long.TryParse, which allows surrounding whitespace and a
            // sign. "60" gives 60 seconds after the epoch and "-60" gives 60 seconds before it.
            timeStamp = TryParse(unixEpoch, out DateTimeOffset result) ? result : DateTimeOffset.FromUnixTimeSeconds(0);
        }

        public UnixEpoch(long unixEpoch)
        {
            // FromUnixTimeSeconds throws ArgumentOutOfRangeException when the seconds fall outside
            // DateTimeOffset's range. The string paths reach the same call.
            timeStamp = DateTimeOffset.FromUnixTimeSeconds(unixEpoch);
        }

        public UnixEpoch(DateTimeOffset timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        public static UnixEpoch Null { get; } = new UnixEpoch(0L);

        public static implicit operator UnixEpoch(string value)
        {
            return new UnixEpoch(value);
        }

        public static implicit operator UnixEpoch(long value)
        {
            return new UnixEpoch(value);
        }

        public static UnixEpoch Parse(string value)
        {
            TryParse(value, out UnixEpoch time);
            return time;
        }

        public static bool TryParse(string value, out UnixEpoch time)
        {
            // A null or empty string returns false and Null here, whereas the string constructor
            // and the implicit conversion throw on null.
            var status = TryParse(value, out DateTimeOffset timeStamp);
            time = status ? new UnixEpoch(timeStamp) : Null;
            return status;
        }

        protected override int ComparesTo(object obj)
        {
            var other = obj as UnixEpoch;

            // By convention any object compares greater than null
            if (other is null)
                return 1;

            // Comparison uses the UTC instant, so a value from the DateTimeOffset constructor with
            // another offset equals the epoch value for the same moment.
            return ReferenceEquals(this, other) ? 0 : timeStamp.CompareTo(other.timeStamp);
        }

        protected override bool EqualsTo(object obj)
        {
            return obj is UnixEpoch other && timeStamp.Equals(other.timeStamp);
        }

        protected override int ToHashCode()
        {
            return timeStamp.GetHashCode();
        }

        private static bool TryParse(string value, out DateTimeOffset time)
        {
            time = default;

            if (!string.IsNullOrEmpty(value) && long.TryParse(value, out var number))
            {
                time = DateTimeOffset.FromUnixTimeSeconds(number);
                return true;
            }

            return false;
        }
    }
}
