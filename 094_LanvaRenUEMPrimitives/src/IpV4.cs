/*
 * Wraps an IPAddress read by IPAddress.TryParse and compares instances by address. Text that fails
 * to parse becomes IPAddress.None, the same address Null holds, so failed parses equal Null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using EnsureThat;
using Newtonsoft.Json;

namespace LanvaRen.UEM.Primitives
{
    public sealed class IpV4 : EquatableType
    {
        private readonly IPAddress address;

        [JsonConstructor]
        public IpV4(string address)
        {
            Ensure.That(address, nameof(address)).IsNotNull();

            // The parse status is ignored: on failure the out value is null, and the ?? falls back
            // to IPAddress.None.
            IPAddress.TryParse(address, out var internalAddress);
            this.address = internalAddress ?? IPAddress.None;
        }

        public IpV4(IPAddress address)
        {
            Ensure.That(address, nameof(address)).IsNotNull();
            this.address = address;
        }

        [ExcludeFromCodeCoverage]
        public static IpV4 Null { get; } = new IpV4(IPAddress.None.ToString());

        public static implicit operator IpV4(string ipString)
        {
            return Parse(ipString);
        }

        public static IpV4 Parse(string argument)
        {
            TryParse(argument, out var result);
            return result;
        }

        public static bool TryParse(string argument, out IpV4 ip)
        {
            // Unlike the string constructor, a null argument does not throw here.
            // IPAddress.TryParse returns false and the result wraps IPAddress.None, so the
            // implicit conversion from a null string also yields that value.
            var status = IPAddress.TryParse(argument, out var ipV4);

            ip = new IpV4(status ? ipV4 : IPAddress.None);
            return status;
        }

        protected override bool EqualsTo(object obj)
        {
            return obj is IpV4 other && address.Equals(other.address);
        }

        protected override int ToHashCode()
        {
            return address.GetHashCode();
        }
    }
}
