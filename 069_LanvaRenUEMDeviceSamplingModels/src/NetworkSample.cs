/*
 * Holds a single IP address, MAC address and port, and its setters normalize the two addresses
 * through StringExtensions helpers. It reports SampleTypes.Unknown as its sample type.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public sealed class NetworkSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// The setter keeps whatever TryGetDottedQuadNotation writes to the field, so reads return
        /// that result rather than the raw input.
        /// </summary>
        private string ipAddress;
        public string IpAddress
        {
            get => ipAddress;
            set => StringExtensions.TryGetDottedQuadNotation(value, out ipAddress);
        }
        
        private string macAddress;
        public string MacAddress
        {
            get => macAddress;
            set => StringExtensions.TryGetColonHexaDecimalNotation(value, out macAddress);
        }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? Port { get; set; }

        /// <summary>
        /// The string starts with the IP address because the sample type is not appended. After any
        /// content already in the builder, it holds just the three values.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(IpAddress);
            stringBuilder.Append(MacAddress);
            stringBuilder.Append(Port);
            return stringBuilder.ToString();
        }
    }
}
