/*
 * Wraps a non-null string with ordinal, case-sensitive equality and supports regex tests through
 * Pattern. Null is the empty string.
 */
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    public sealed class Text : EquatableType, IMatchOperators
    {
        private readonly string value;

        [JsonConstructor]
        public Text(string value)
        {
            Ensure.That(value, nameof(value)).IsNotNull();
            this.value = value;
        }

        public static Text Null { get; } = new Text(string.Empty);

        public static implicit operator Text(string s)
        {
            // A null string throws through the constructor check.
            return new Text(s);
        }

        public static implicit operator string(Text p)
        {
            return p.value;
        }

        public bool Like(Pattern pattern)
        {
            // Empty text never matches, so Null.Like always returns false and NotLike true. A null
            // pattern is dereferenced here, while NotLike checks it first and throws
            // ArgumentNullException.
            return pattern.Match(value);
        }

        public bool NotLike(Pattern pattern)
        {
            Ensure.That(pattern, nameof(pattern)).IsNotNull();
            return !pattern.Match(value);
        }

        protected override bool EqualsTo(object obj)
        {
            return obj is Text other && value.Equals(other.value);
        }

        protected override int ToHashCode()
        {
            return value.GetHashCode();
        }
    }
}
