/*
 * Models mobile data usage records and a sample that holds a list of them. NumberConverter and
 * BooleanConverter are attached to the numeric fields and the roaming flag. The sample's string
 * method appends its type and then every field of each record, in list order, into the caller's
 * builder.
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
    public class MobileDataUsageEntry
    {
        [JsonConverter(typeof(NumberConverter<int>))]
        public int MobileDataUsageID { get; set; }
        /// <summary>
        /// SampleDate has no custom converter, so it uses the serializer's default DateTime
        /// handling.
        /// </summary>
        public DateTime SampleDate { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long BytesReceived { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long BytesTransmitted { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long PacketsReceived { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long PacketsTransmitted { get; set; }

        /// <summary>
        /// IsRoaming is the only nullable field, and when it is null it adds nothing to the sample
        /// string.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsRoaming { get; set; }
        
        [JsonConverter(typeof(NumberConverter<int>))]
        public int MCC { get; set; }
        
        [JsonConverter(typeof(NumberConverter<int>))]
        public int MNC { get; set; }
        
        public string CarrierName { get; set; }
    }

    [Serializable]
    public class MobileDataUsageSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.MobileDataUsageSamples;
        public List<MobileDataUsageEntry> Entries { get; set; }
        /// <summary>
        /// A null or empty Entries list yields only the sample type. Each record must be non-null
        /// because its fields are read directly. SampleDate is appended with DateTime's
        /// culture-dependent ToString, so the same record can give different text under different
        /// cultures. Any content already in the builder is included in the result.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            if (Entries != null)
            {
                foreach (var entry in Entries)
                {
                    stringBuilder.Append(entry.MobileDataUsageID);
                    stringBuilder.Append(entry.SampleDate);
                    stringBuilder.Append(entry.BytesReceived);
                    stringBuilder.Append(entry.BytesTransmitted);
                    stringBuilder.Append(entry.PacketsReceived);
                    stringBuilder.Append(entry.PacketsTransmitted);
                    stringBuilder.Append(entry.IsRoaming);
                    stringBuilder.Append(entry.MCC);
                    stringBuilder.Append(entry.MNC);
                    stringBuilder.Append(entry.CarrierName);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
