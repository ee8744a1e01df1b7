/*
 * Reports one cellular signal reading, with nullable numeric strength fields and string
 * identifiers for the line and carrier. It builds its hash input from every field in declaration
 * order. The nullable numbers pass through NumberConverter, and a null reading adds nothing to the
 * hash string.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public sealed class CellSignalQualitySample : InterrogatorTypedSample
    {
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

        public string PhoneNumber { get; set; }

        public string Carrier { get; set; }

        public string EquipmentID { get; set; }

        public string SubscriberID { get; set; }

        public string CardID { get; set; }

        public string APN { get; set; }

        public override SampleTypes SampleType => SampleTypes.CellSignalQuality;

        /// <summary>
        /// Appends onto the caller's builder and returns its whole contents. Values are joined with
        /// no separator, so SignalStrength -85 followed by PhoneNumber "12" gives "-8512" after the
        /// earlier fields.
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
            // Unlike CellSignalQualitySampleV2, this hash also covers the six identifier strings.
            stringBuilder.Append(PhoneNumber);
            stringBuilder.Append(Carrier);
            stringBuilder.Append(EquipmentID);
            stringBuilder.Append(SubscriberID);
            stringBuilder.Append(CardID);
            stringBuilder.Append(APN);
            return stringBuilder.ToString();
        }
    }
}
