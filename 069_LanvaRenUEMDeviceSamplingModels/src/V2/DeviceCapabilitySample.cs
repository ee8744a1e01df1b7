using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// The hash string separates the values and prefixes text fields with their length, so
    /// different field splits produce different strings.
    /// </summary>
    [Serializable]
    public class DeviceCapabilitySample : InterrogatorTypedSample
    {
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ManufacturerId { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int EnterpriseApiVersion { get; set; }

        public string EnterpriseVersionDescription { get; set; }
        public byte[] Capabilities { get; set; }

        public override SampleTypes SampleType => SampleTypes.DeviceCapacitySample;
        public string EnterpriseVersion { get; set; }
        public string EnterpriseBrandName { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The sample type comes first, so samples of different types with equal values give
            // different strings.
            stringBuilder.Append(SampleType).Append('|');
            stringBuilder.Append(ManufacturerId).Append('|');
            stringBuilder.Append(EnterpriseApiVersion).Append('|');
            stringBuilder.Append(EnterpriseVersionDescription?.Length).Append(':').Append(EnterpriseVersionDescription);
            stringBuilder.Append(EnterpriseVersion?.Length).Append(':').Append(EnterpriseVersion);
            stringBuilder.Append(EnterpriseBrandName?.Length).Append(':').Append(EnterpriseBrandName);
            stringBuilder.Append('|');
            // Each byte is appended as decimal text followed by a separator. For example, bytes
            // {1, 23} give "1,23," and {12, 3} give "12,3,".
            if (Capabilities != null)
                foreach (var capability in Capabilities)
                    stringBuilder.Append(capability).Append(',');

            return stringBuilder.ToString();
        }
    }
}
