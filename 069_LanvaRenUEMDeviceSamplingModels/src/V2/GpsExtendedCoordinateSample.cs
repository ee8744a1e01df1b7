/*
 * Extends the GPS reading with fix quality and type, dilution-of-precision figures, satellite
 * counts and per-satellite arrays. Its hash text covers its own fields and then every inherited
 * field, written into one builder. The arrays have no converter attribute, so they use the
 * serializer's default handling, while the scalar values go through NumberConverter.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class GpsExtendedCoordinateSample : GpsCoordinateSample
    {
        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? EllipsoidAltitude { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? FixQuality { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? FixType { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? HorizontalDilutionOfPrecision { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? PositionalDilutionOfPrecision { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? SatelliteCount { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? SatellitesInView { get; set; }

        public uint?[] SatellitesInViewAzimuth { get; set; }

        public uint?[] SatellitesInViewElevation { get; set; }

        public uint?[] SatellitesInViewPRNs { get; set; }

        public uint?[] SatellitesInViewSignalToNoiseRatio { get; set; }

        public uint?[] SatellitesUsedPRNs { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? SelectionType { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? VerticalDilutionOfPrecision { get; set; }

        /// <summary>
        /// Does not call the base override. It writes SampleType first, which stays GpsCoordinate
        /// because this class does not override it. Then it writes its own fields, then the
        /// inherited ones.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            _ = stringBuilder.Append(SampleType);

            _ = stringBuilder.Append(EllipsoidAltitude);
            _ = stringBuilder.Append(FixQuality);
            _ = stringBuilder.Append(FixType);
            _ = stringBuilder.Append(HorizontalDilutionOfPrecision);
            _ = stringBuilder.Append(PositionalDilutionOfPrecision);
            _ = stringBuilder.Append(SatelliteCount);
            _ = stringBuilder.Append(SatellitesInView);
            // A null array adds nothing. Otherwise its elements are appended in index order, each
            // null element adding nothing. No count or delimiter is written, so only the joined
            // element values reach the text.
            if (SatellitesInViewAzimuth != null) { foreach (uint? s in SatellitesInViewAzimuth) { _ = stringBuilder.Append(s); } }
            if (SatellitesInViewElevation != null) { foreach (uint? s in SatellitesInViewElevation) { _ = stringBuilder.Append(s); } }
            if (SatellitesInViewPRNs != null) { foreach (uint? s in SatellitesInViewPRNs) { _ = stringBuilder.Append(s); } }
            if (SatellitesInViewSignalToNoiseRatio != null) { foreach (uint? s in SatellitesInViewSignalToNoiseRatio) { _ = stringBuilder.Append(s); } }
            if (SatellitesUsedPRNs != null) { foreach (uint? s in SatellitesUsedPRNs) { _ = stringBuilder.Append(s); } }
            // SelectionType and VerticalDilutionOfPrecision follow the arrays, in declaration
            // order.
            _ = stringBuilder.Append(SelectionType);
            _ = stringBuilder.Append(VerticalDilutionOfPrecision);

            // These nine lines repeat the base method's list in the same order. A property added
            // to GpsCoordinateSample must also be added here, or extended samples leave it out of
            // their hash text.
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
