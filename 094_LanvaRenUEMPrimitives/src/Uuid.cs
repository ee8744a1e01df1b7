/*
 * Wraps a Guid and compares instances by value. Text that fails to parse becomes Guid.Empty, which
 * is also Null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    public sealed class Uuid : EquatableType
    {
        private readonly Guid uniqueId;

        [JsonConstructor]
        public Uuid(string uuidString)
        {
            Ensure.That(uuidString, nameof(uuidString)).IsNotNull();

            // Guid.TryParse accepts the hyphenated, plain 32-digit, braced and parenthesised
            // forms. The same identifier written with or without braces therefore gives equal
            // instances.
            Guid.TryParse(uuidString, out var internalUuid);
            uniqueId = internalUuid;
        }

        public Uuid(Guid uniqueId)
        {
            this.uniqueId = uniqueId;
        }

        [ExcludeFromCodeCoverage]
        public static Uuid Null { get; } = new Uuid(Guid.Empty);

        public static implicit operator Uuid(string s)
        {
            return new Uuid(s);
        }

        public static implicit operator Uuid(Guid s)
        {
            return new Uuid(s);
        }

        public static implicit operator Guid(Uuid p)
        {
            // A null Uuid cannot be converted, because reading its field throws.
            return p.uniqueId;
        }

        public static Uuid Parse(string argument)
        {
            TryParse(argument, out var uuid);
            return uuid;
        }

        public static bool TryParse(string argument, out Uuid uuid)
        {
            Ensure.That(argument, nameof(argument)).IsNotNull();

            // An empty string counts as success and yields Null, while other unparsable text
            // returns false with Null. A null argument has already thrown before this point.
            var status = string.IsNullOrEmpty(argument);

            if (status)
            {
                uuid = Null;
                return true;
            }

            status = Guid.TryParse(argument, out var number);
            uuid = status ? new Uuid(number) : Null;
            return status;
        }

        protected override bool EqualsTo(object obj)
        {
            return obj is Uuid other && uniqueId.Equals(other.uniqueId);
        }

        protected override int ToHashCode()
        {
            return uniqueId.GetHashCode();
        }
    }
}
