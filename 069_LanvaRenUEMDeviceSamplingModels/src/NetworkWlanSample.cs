/*
 * Defines a WLAN reading with a MAC address and signal strength, and a second version that adds
 * network and adapter names. Both report SampleTypes.NetworkWLANSamples, with the second
 * inheriting it, and each builds its own sample string.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public class NetworkWlanSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.NetworkWLANSamples;

        /// <summary>
        /// The setter keeps whatever TryGetColonHexaDecimalNotation writes to the field, so reads
        /// return the converted form. NetworkWlanSampleV2 inherits this behavior.
        /// </summary>
        private string macAddress;
        public string MACAddress
        {
            get => macAddress;
            set => StringExtensions.TryGetColonHexaDecimalNotation(value, out macAddress);
        }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? RSSI { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(MACAddress);
            stringBuilder.Append(RSSI);
            return stringBuilder.ToString();
        }
    }

    [Serializable]
    public class NetworkWlanSampleV2 : NetworkWlanSample
    {
        public string SSID { get; set; }
        public string AdapterName { get; set; }
        
        /// <summary>
        /// Does not call the base method. It writes the type, then the two new names, then the
        /// inherited MAC and RSSI, so with both names null the text equals what the base class
        /// produces.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(SSID);
            stringBuilder.Append(AdapterName);
            stringBuilder.Append(MACAddress);
            stringBuilder.Append(RSSI);
            return stringBuilder.ToString();
        }
    }
}
