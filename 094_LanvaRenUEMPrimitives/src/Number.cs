/*
 * Wraps a decimal parsed with the invariant culture and NumberStyles.Number, and orders and
 * compares instances by that value. Text that fails to parse becomes zero, which is also Null, so
 * failed parses equal both Null and Number(0). Decimal comparison ignores trailing zeros, so 1.0
 * and 1.00 are equal and have the same hash.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    public sealed class Number : ComparableType
    {
        private readonly decimal value;

        [JsonConstructor]
        public Number(string numberString)
        {
            Ensure.That(numberString, nameof(numberString)).IsNotNull();

            // NumberStyles.Number allows surrounding whitespace, a sign, a decimal point and
            // thousands separators, but no exponent. "1,234.5" gives 1234.5, while "1e3" fails and
            // leaves 0.
            decimal.TryParse(numberString, NumberStyles.Number, CultureInfo.InvariantCulture, out var internalNumber);
            value = internalNumber;
        }

        public Number(decimal number)
        {
            value = number;
        }

        public Number(double number)
        {
            // The decimal cast throws OverflowException for NaN, infinities and magnitudes beyond
            // decimal's range. The float conversion below does the same.
            value = (decimal) number;
        }

        [ExcludeFromCodeCoverage]
        public static Number Null { get; } = new Number(decimal.Zero);

        public static implicit operator Number(string s)
        {
            // Parses directly rather than through the constructor, so a null string yields zero
            // instead of throwing.
            return new Number(decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var newNumber) ? newNumber : decimal.Zero);
        }

        public static implicit operator Number(decimal s)
        {
            return new Number(s);
        }

        public static implicit operator Number(int s)
        {
            return new Number((decimal) s);
        }

        public static implicit operator Number(long s)
        {
            return new Number((decimal) s);
        }

        public static implicit operator Number(double s)
        {
            return new Number(s);
        }

        public static implicit operator Number(float s)
        {
            return new Number((decimal) s);
        }

        public static implicit operator decimal(Number p)
        {
            // A null Number cannot be converted, because reading its field throws.
            return p.value;
        }

        public static Number Parse(string argument)
        {
            TryParse(argument, out var number);
            return number;
        }

        public static bool TryParse(string argument, out Number number)
        {
            // Unlike the implicit string conversion, TryParse and Parse throw on a null argument.
            Ensure.That(argument, nameof(argument)).IsNotNull();

            var status = decimal.TryParse(argument, NumberStyles.Number, CultureInfo.InvariantCulture, out var value);
            number = status ? new Number(value) : Null;
            return status;
        }

        protected override int ComparesTo(object obj)
        {
            var other = obj as Number;

            // By convention any object compares greater than null
            if (other is null)
                return 1;

            return ReferenceEquals(this, other) ? 0 : value.CompareTo(other.value);
        }

        protected override bool EqualsTo(object obj)
        {
            return obj is Number other && value.Equals(other.value);
        }

        protected override int ToHashCode()
        {
            return value.GetHashCode();
        }
    }
}
