/*
 * Holds a device's latitude and longitude as a typed sample whose hash text is the sample type
 * followed by the two coordinates.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class DeviceLocationSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.DeviceLocation;

        [JsonConverter(typeof(NumberConverter<double>))]
        public double Latitude { get; set; }

        [JsonConverter(typeof(NumberConverter<double>))]
        public double Longitude { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // The doubles are formatted with the current culture, so 1.5 is written as 1,5 under a
            // culture that uses a comma as its decimal separator.
            stringBuilder.Append(Latitude);
            stringBuilder.Append(Longitude);
            return stringBuilder.ToString();
        }
    }
}
