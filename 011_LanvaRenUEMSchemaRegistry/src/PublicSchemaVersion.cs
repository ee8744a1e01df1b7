using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Represents a version of schema that is mapped to a commit date in UTC.
    /// <para>Example: <c>v16.0.35-20220223-c1d9c27</c> expresses version 16.0.35 that is mapped to 20220223 (e.g. February 23, 2022), and commit c1d9c27</para> 
    /// </summary>
    public sealed class PublicSchemaVersion : IEquatable<PublicSchemaVersion>, IComparable<PublicSchemaVersion>
    {
        /// <summary>
        /// Version labels must match the whole string: a leading "v", exactly three dot-separated
        /// numeric parts, an eight-digit date and a hex hash, joined by hyphens. The 250 ms timeout
        /// bounds matching time on long input and throws RegexMatchTimeoutException if exceeded.
        /// </summary>
        private static readonly Regex PublicSchemaVersionRegex = new Regex(
            "^v(?<version>(\\d+\\.){2}\\d+)-(?<date>\\d{8})-(?<commitHash>[0-9a-fA-F]+)$",
            RegexOptions.Compiled,
            TimeSpan.FromMilliseconds(250)
        );

        /// <summary>
        /// Ordinal comparison is enough because the hash is lower-cased in the constructor, so
        /// "C1D9" and "c1d9" compare equal.
        /// </summary>
        private static readonly StringComparer DefaultStringComparer = StringComparer.Ordinal;

        /// <summary>
        /// Current is parsed from this constant when the type initializes, so a malformed value
        /// here makes every use of the type fail with a type-initialization error.
        /// </summary>
        internal const string Value = "v1.0.1878-20260730-7b45603";

        private const string Key = "uem.public_schema.version";

        private readonly string rawValue;

        private readonly Version versionPart;

        private readonly DateTime datePart;

        private readonly string commitHashPart;

        /// <summary>
        /// Gets the current value of type <see cref="PublicSchemaVersion"/>.
        /// </summary>
        public static PublicSchemaVersion Current { get; } = Parse(Value);

        private PublicSchemaVersion(Match regexMatch)
        {
            // The raw text keeps its original hash casing, so ToString can differ from an equal
            // instance that was parsed with other casing.
            this.rawValue = regexMatch.Value;
            // The regex guarantees three numeric parts, but Version.Parse still throws
            // OverflowException if a part exceeds Int32.MaxValue.
            this.versionPart = Version.Parse(regexMatch.Groups["version"].Value);
            // Eight digits pass the regex but still fail here for impossible dates such as
            // 20221340, which throws FormatException; Parse reports it as ArgumentException.
            this.datePart = DateTime.ParseExact(regexMatch.Groups["date"].Value, "yyyyMMdd", CultureInfo.InvariantCulture);
            // The hash is normalized to lower case so that equality, ordering and hashing ignore
            // case.
            this.commitHashPart = regexMatch.Groups["commitHash"].Value.ToLowerInvariant();
        }

        /// <summary>
        /// Compares two instances to determine if they are equal. Two <see cref="PublicSchemaVersion"/> are considered as equal only if all their individual part are equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// <para>When the left instance is equal to the right one, this operator yields <c>true</c>.</para>
        /// <para>Otherwise, it yields <c>false</c>.</para>
        /// </returns>
        public static bool operator ==(PublicSchemaVersion left, PublicSchemaVersion right)
        {
            // Two null operands are equal; a null left is equal only to a null right.
            return left?.Equals(right) ?? right is null;
        }

        /// <summary>
        /// Compares two instances to determine if they are not equal. Two <see cref="PublicSchemaVersion"/> are considered as not equal if at least one pair of their individual part are not equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// <para>When the left instance is not equal to the right one, this operator yields <c>true</c>.</para>
        /// <para>Otherwise, it yields <c>false</c>.</para>
        /// </returns>
        public static bool operator !=(PublicSchemaVersion left, PublicSchemaVersion right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Compares two instances to determine if the <paramref name="left"/> is smaller than the <paramref name="right"/>. The comparison is done per part, only part <c>one</c> is not equal.
        /// <para>When the yields the <paramref name="left"/> is smaller than the <paramref name="right"/>, this operator yields <c>true</c>, otherwise it yields <c>false</c>.</para>
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// <para>When the left instance is lower than the right one, this operator yields <c>true</c>.</para>
        /// <para>Otherwise, it yields <c>false</c>.</para>
        /// </returns>
        public static bool operator <(PublicSchemaVersion left, PublicSchemaVersion right)
        {
            // A null left is treated as smaller than any non-null right, and not smaller than
            // null.
            if (left != null)
            {
                return left.CompareTo(right) < 0;
            }

            return right != null;
        }

        /// <summary>
        /// Compares two instances to determine if the <paramref name="left"/> is smaller than or equal to the <paramref name="right"/>. The comparison is done per part before checking whether they are equal.
        /// <para>When the yields the <paramref name="left"/> is smaller than or equal to the <paramref name="right"/>, this operator yields <c>true</c>, otherwise it yields <c>false</c>.</para>
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// <para>When the left instance is lower than or equal to the right one, this operator yields <c>true</c>.</para>
        /// <para>Otherwise, it yields <c>false</c>.</para>
        /// </returns>
        public static bool operator <=(PublicSchemaVersion left, PublicSchemaVersion right)
        {
            // A null left is always less than or equal, whatever the right operand is.
            return left == null || left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Compares two instances to determine if the <paramref name="left"/> is larger than the <paramref name="right"/>. The comparison is done per part, only part <c>one</c> is not equal.
        /// <para>When the yields the <paramref name="left"/> is larger than the <paramref name="right"/>, this operator yields <c>true</c>, otherwise it yields <c>false</c>.</para>
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// <para>When the left instance is larger than the right one, this operator yields <c>true</c>.</para>
        /// <para>Otherwise, it yields <c>false</c>.</para>
        /// </returns>
        public static bool operator >(PublicSchemaVersion left, PublicSchemaVersion right)
        {
            // A null left is never larger than anything.
            return left != null && left.CompareTo(right) > 0;
        }

        /// <summary>
        /// Compares two instances to determine if the <paramref name="left"/> is larger than or equal to the <paramref name="right"/>. The comparison is done per part before checking whether they are equal.
        /// <para>When the yields the <paramref name="left"/> is larger than or equal to the <paramref name="right"/>, this operator yields <c>true</c>, otherwise it yields <c>false</c>.</para>
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// <para>When the left instance is larger than or equal to the right one, this operator yields <c>true</c>.</para>
        /// <para>Otherwise, it yields <c>false</c>.</para>
        /// </returns>
        public static bool operator >=(PublicSchemaVersion left, PublicSchemaVersion right)
        {
            // A null left is greater than or equal only to another null.
            if (left != null)
            {
                return left.CompareTo(right) >= 0;
            }

            return right == null;
        }

        /// <summary>
        /// Parses a <see cref="string"/> literal into a <see cref="PublicSchemaVersion"/> instance.
        /// </summary>
        /// <param name="publicSchemaVersion">The public schema version. Example: <c>v16.0.35-20220223-c1d9c27</c>.
        /// </param>
        /// <returns>The parsed <see cref="PublicSchemaVersion"/> instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="publicSchemaVersion"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Parsing <paramref name="publicSchemaVersion"/> failed.</exception>
        public static PublicSchemaVersion Parse(string publicSchemaVersion)
        {
            // A null argument makes Regex.Match throw ArgumentNullException, matching the
            // documented exception.
            var regexMatch = PublicSchemaVersionRegex.Match(publicSchemaVersion);
            if (!regexMatch.Success)
            {
                throw new ArgumentException("Invalid UEM public schema version format. Input: " + publicSchemaVersion, nameof(publicSchemaVersion));
            }

            try
            {
                return new PublicSchemaVersion(regexMatch);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new ArgumentException("Invalid UEM public schema version format. Input: " + publicSchemaVersion, nameof(publicSchemaVersion), ex);
            }
        }

        /// <inheritdoc />
        public int CompareTo(PublicSchemaVersion other)
        {
            if (other is null)
            {
                return 1;
            }

            // Version
            var result = this.versionPart.CompareTo(other.versionPart);
            // Order is by version first, then date, then hash. For example, 16.0.35 sorts before
            // 16.0.36 regardless of their dates.
            if (result != 0)
            {
                return result;
            }

            // Date
            result = this.datePart.CompareTo(other.datePart);
            // The hash is only a tie-breaker: ordinal order of hex text has no meaning beyond
            // giving a stable, total order.
            if (result != 0)
            {
                return result;
            }

            // Commit hash
            return DefaultStringComparer.Compare(this.commitHashPart, other.commitHashPart);
        }

        /// <inheritdoc />
        public bool Equals(PublicSchemaVersion other)
        {
            // Equality uses the same three parts as CompareTo, so CompareTo returns 0 exactly when
            // Equals is true for non-null values.
            return other != null
                   && this.versionPart == other.versionPart
                   && this.datePart == other.datePart
                   && DefaultStringComparer.Equals(this.commitHashPart, other.commitHashPart);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return this.Equals(obj as PublicSchemaVersion);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash combines the same three parts that Equals compares, so equal instances hash
            // equally.
            return this.versionPart.GetHashCode() ^ this.datePart.GetHashCode() ^ DefaultStringComparer.GetHashCode(this.commitHashPart);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return this.rawValue;
        }

        /// <summary>
        /// The pair always carries the built-in Value constant, not the value of any parsed
        /// instance.
        /// </summary>
        internal static KeyValuePair<string, object> AsKeyValuePair()
        {
            return new KeyValuePair<string, object>(Key, Value);
        }
    }
}
