/*
 * Captures one network adapter's configuration, addresses, DHCP lease and wireless signal
 * readings. The MAC and IP address setters pass input through StringExtensions helpers and keep
 * what those helpers write into the backing field. The two mask properties store input unchanged
 * and convert it with ToIpMask on every read. The string method reads these properties, so it sees
 * their converted forms. It appends the scalars first, then each IP address and gateway entry,
 * then the primary and secondary WINS servers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public class NetworkAdapterSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.NetworkAdapterSamples;

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? Type { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? HaveWINS { get; set; }

        /// <summary>
        /// This field is the out argument of TryGetColonHexaDecimalNotation, so every set replaces
        /// it with whatever that call writes, regardless of its bool result. The getter returns the
        /// field as stored.
        /// </summary>
        private string macAddress;
        public string MacAddress
        {
            get => macAddress;
            set => StringExtensions.TryGetColonHexaDecimalNotation(value, out macAddress);
        }
        
        /// <summary>
        /// Uses the same pattern with TryGetDottedQuadNotation for the current IP address.
        /// </summary>
        private string currentIPAddress;
        public string CurrentIPAddress
        {
            get => currentIPAddress;
            set => StringExtensions.TryGetDottedQuadNotation(value, out currentIPAddress);
        }
        
        /// <summary>
        /// Unlike the address properties, this keeps the raw value and runs ToIpMask on each get.
        /// JSON output and the sample string both carry ToIpMask's result, while the field keeps
        /// the input.
        /// </summary>
        private string currentIPMask;
        public string CurrentIPMask
        {
            get => currentIPMask.ToIpMask();
            set => currentIPMask = value;
        }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? CurrentContext { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? DHCPEnabled { get; set; }
        
        private string dhcpIpAddress;
        public string DHCPIPAddress
        {
            get => dhcpIpAddress;
            set => StringExtensions.TryGetDottedQuadNotation(value, out dhcpIpAddress);
        }
        
        /// <summary>
        /// Same stored-raw, converted-on-read pattern as CurrentIPMask.
        /// </summary>
        private string dhcpIpMask;
        public string DHCPIPMask
        {
            get => dhcpIpMask.ToIpMask();
            set => dhcpIpMask = value;
        }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? DHCPContext { get; set; }
        /// <summary>
        /// Both lease times are nullable, and a null adds nothing to the sample string.
        /// </summary>
        public DateTime? LeaseObtained { get; set; }
        public DateTime? LeaseExpires { get; set; }
        public string AdapterName { get; set; }
        public string AdapterDescription { get; set; }
        public List<AdapterIPAddress> IPAddresses { get; set; }
        public List<AdapterIPAddress> Gateways { get; set; }
        public AdapterIPAddress PrimaryWINSServer { get; set; }
        public AdapterIPAddress SecondaryWINSServer { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? RSSI { get; set; }
        public string SSID { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? SignalQuality { get; set; }
        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? SignalNoise { get; set; }
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsActiveAdapter { get; set; }

        /// <summary>
        /// Appends the sample type and nineteen scalar values in a fixed order, then the lists and
        /// WINS entries. Null scalars add nothing. Lease times and float readings use
        /// culture-dependent ToString text.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(Type);
            stringBuilder.Append(HaveWINS);
            stringBuilder.Append(MacAddress);
            stringBuilder.Append(CurrentIPAddress);
            stringBuilder.Append(CurrentIPMask);
            stringBuilder.Append(CurrentContext);
            stringBuilder.Append(DHCPEnabled);
            stringBuilder.Append(DHCPIPAddress);
            stringBuilder.Append(DHCPIPMask);
            stringBuilder.Append(DHCPContext);
            stringBuilder.Append(LeaseObtained);
            stringBuilder.Append(LeaseExpires);
            stringBuilder.Append(AdapterName);
            stringBuilder.Append(AdapterDescription);
            stringBuilder.Append(RSSI);
            stringBuilder.Append(SSID);
            stringBuilder.Append(SignalQuality);
            stringBuilder.Append(SignalNoise);
            stringBuilder.Append(IsActiveAdapter);
            // Each address entry contributes IPAddress, IPMask and Context. A null list is
            // skipped, but elements inside a list must be non-null because their members are read
            // directly.
            if (IPAddresses != null)
                foreach (var ipAddress in IPAddresses)
                {
                    stringBuilder.Append(ipAddress.IPAddress);
                    stringBuilder.Append(ipAddress.IPMask);
                    stringBuilder.Append(ipAddress.Context);
                }
            if (Gateways != null)
                foreach (var gateway in Gateways)
                {
                    stringBuilder.Append(gateway.IPAddress);
                    stringBuilder.Append(gateway.IPMask);
                    stringBuilder.Append(gateway.Context);
                }
            // Each WINS server is a single optional entry that is appended only when set, primary
            // before secondary. With both missing, the string ends after the gateways.
            if (PrimaryWINSServer != null)
            {
                stringBuilder.Append(PrimaryWINSServer.IPAddress);
                stringBuilder.Append(PrimaryWINSServer.IPMask);
                stringBuilder.Append(PrimaryWINSServer.Context);
            }
            if (SecondaryWINSServer != null)
            {
                stringBuilder.Append(SecondaryWINSServer.IPAddress);
                stringBuilder.Append(SecondaryWINSServer.IPMask);
                stringBuilder.Append(SecondaryWINSServer.Context);
            }
            return stringBuilder.ToString();
        }
    }
}
