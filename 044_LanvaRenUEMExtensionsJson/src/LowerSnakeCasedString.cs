/*
 * Wraps a string checked once in the constructor. It must start with a lowercase ASCII letter
 * followed by lowercase letters, digits or underscores. Equality and hashing use case-sensitive
 * invariant-culture comparison and work against both this type and plain strings.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace LanvaRen.UEM.Extensions.Json
{
    [DebuggerDisplay("{value}")]
    public struct LowerSnakeCasedString : IEquatable<LowerSnakeCasedString>, IEquatable<string>
    {
        private static readonly StringComparer ValueComparer = StringComparer.InvariantCulture;
        /// <summary>
        /// Compiled once and shared by all instances. The one-second timeout bounds each match.
        /// Because $ also matches before a final newline, "abc\n" passes the pattern, and Trim then
        /// stores abc.
        /// </summary>
        private static readonly Regex ValueRegex = new Regex(
            pattern: "^[a-z]{1}[a-z0-9_]*$",
            options: RegexOptions.Compiled,
            matchTimeout: TimeSpan.FromSeconds(1));
        /// <summary>
        /// default(LowerSnakeCasedString) skips the constructor, so this can be null. GetHashCode
        /// then returns 0 and ToString returns null.
        /// </summary>
        private readonly string value;

        public LowerSnakeCasedString(string value)
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            if (!ValueRegex.IsMatch(value))
                throw new ArgumentException($"Invalid snake_cased string: {value}", nameof(value));

            this.value = value.Trim();
        }

        /// <summary>
        /// Any string converts implicitly, so assigning an invalid string throws at the point of
        /// assignment.
        /// </summary>
        public static implicit operator LowerSnakeCasedString(string value)
        {
            return new LowerSnakeCasedString(value);
        }

        public bool Equals(LowerSnakeCasedString other)
        {
            return this.Equals(other.value);
        }

        /// <summary>
        /// The comparison is case-sensitive: a value abc equals the string "abc" but not "ABC".
        /// </summary>
        public bool Equals(string? other)
        {
            return ValueComparer.Equals(this.value, other);
        }

        public override bool Equals(object? obj)
        {
            if (obj is LowerSnakeCasedString lscs && this.Equals(lscs))
                return true;

            if (obj is string str)
                return this.Equals(str);

            return false;
        }

        public override int GetHashCode() => this.value is null ? 0 : ValueComparer.GetHashCode(this.value);

        public override string ToString() => this.value;
    }
}
