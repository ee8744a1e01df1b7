using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// The hash string joins the values with no separators, so different field splits can produce
    /// the same string.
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
            stringBuilder.Append(SampleType);
            stringBuilder.Append(ManufacturerId);
            stringBuilder.Append(EnterpriseApiVersion);
            stringBuilder.Append(EnterpriseVersionDescription);
            stringBuilder.Append(EnterpriseVersion);
            stringBuilder.Append(EnterpriseBrandName);
            // Each byte is appended as decimal text. For example, bytes {1, 23} and {12, 3} both
            // give "123".
            if (Capabilities != null)
                foreach (var capability in Capabilities)
                    stringBuilder.Append(capability);

            return stringBuilder.ToString();
        }
    }
}
