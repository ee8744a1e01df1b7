/*
 * Holds one GPS position reading: coordinates, altitude, heading, speed, magnetic variation, an
 * event code, a facility and a note. Every numeric value is nullable and is read and written
 * through NumberConverter under System.Text.Json. GetSampleValueToComputeHash builds the reading's
 * hash text by appending the sample type and then each property, in a fixed order, into the
 * caller's builder.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class GpsCoordinateSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.GpsCoordinate;

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? Altitude { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? EventCode { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? Facility { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? Heading { get; set; }

        [JsonConverter(typeof(NumberConverter<double?>))]
        public double? Latitude { get; set; }

        [JsonConverter(typeof(NumberConverter<double?>))]
        public double? Longitude { get; set; }

        [JsonConverter(typeof(NumberConverter<double?>))]
        public double? MagneticVariation { get; set; }

        public string Note { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? Speed { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // ToString returns the builder's whole content, so any text the caller already put in
            // the builder becomes a prefix of the result.
            _ = stringBuilder.Append(SampleType);

            // Values are joined with no separator and a null adds nothing. Moving these lines
            // changes the text for the same reading, and numbers use the current culture's format.
            _ = stringBuilder.Append(Altitude);
            _ = stringBuilder.Append(EventCode);
            _ = stringBuilder.Append(Facility);
            _ = stringBuilder.Append(Heading);
            _ = stringBuilder.Append(Latitude);
            _ = stringBuilder.Append(Longitude);
            _ = stringBuilder.Append(MagneticVariation);
            _ = stringBuilder.Append(Note);
            _ = stringBuilder.Append(Speed);

            return stringBuilder.ToString();
        }
    }
}
