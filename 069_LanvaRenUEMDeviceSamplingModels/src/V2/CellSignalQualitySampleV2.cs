/*
 * A reduced signal-quality sample with only the six nullable numeric readings, reported under its
 * own sample type, CellSignalQualityV2. Its hash input is the sample type name followed by those
 * readings in declaration order.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public sealed class CellSignalQualitySampleV2 : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.CellSignalQualityV2;

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BitErrorRate { get; set; }

        [JsonConverter(typeof(NumberConverter<short?>))]
        public short? HighSignalStrength { get; set; }

        [JsonConverter(typeof(NumberConverter<short?>))]
        public short? LowSignalStrength { get; set; }

        [JsonConverter(typeof(NumberConverter<short?>))]
        public short? MaximumSignalStrength { get; set; }

        [JsonConverter(typeof(NumberConverter<short?>))]
        public short? MinimumSignalStrength { get; set; }

        [JsonConverter(typeof(NumberConverter<short?>))]
        public short? SignalStrength { get; set; }

        /// <summary>
        /// Appends to the caller's builder and returns its full contents. Null readings add
        /// nothing, so a sample whose readings are all null hashes to the type name alone, plus
        /// anything already in the builder.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(BitErrorRate);
            stringBuilder.Append(HighSignalStrength);
            stringBuilder.Append(LowSignalStrength);
            stringBuilder.Append(MaximumSignalStrength);
            stringBuilder.Append(MinimumSignalStrength);
            stringBuilder.Append(SignalStrength);
            return stringBuilder.ToString();
        }
    }
}
