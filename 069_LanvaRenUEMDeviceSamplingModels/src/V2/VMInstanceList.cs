/*
 * VMInstanceEntity carries one virtual machine instance's id, state, entitlement id, percentage
 * and reported name, with its numeric fields read and written through NumberConverter.
 * VMInstanceList wraps a list of these entities and flattens it into a string made of the sample
 * type followed by each entity's five fields in list order.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class VMInstanceEntity
    {
        public string InstanceId { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int State { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long EntitlementId { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int Percentage { get; set; }

        public string ReportedInstanceName { get; set; }
    }

    [Serializable]
    public class VMInstanceList : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.VMInstance;

        public List<VMInstanceEntity> VMInstanceEntityList { get; set; }

        /// <summary>
        /// Returns the builder's whole content, so any text already in the caller's builder is
        /// included; the same entities in a different order give a different string, and a null
        /// element throws when it is dereferenced.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            if (VMInstanceEntityList != null)
            {
                foreach (var value in VMInstanceEntityList)
                {
                    stringBuilder.Append(value.InstanceId);
                    stringBuilder.Append(value.State);
                    stringBuilder.Append(value.EntitlementId);
                    stringBuilder.Append(value.Percentage);
                    stringBuilder.Append(value.ReportedInstanceName);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
