/*
 * Carries a single Device Guard status flag, read and written through BooleanConverter, and turns
 * it into a string of the sample type name followed by True or False; it reports the same
 * SampleType value as WindowsSecurityInformationSampleV2.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsSecurityInformationSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.WindowsSecurityInformationSample;

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool DeviceGuardStatus { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(DeviceGuardStatus);          

            return stringBuilder.ToString();
        }
    }
}
