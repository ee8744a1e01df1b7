using System.Collections.Generic;
using System.Text;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Sample to represent event action policy list sample
    /// </summary>
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class EventActionEntity
    {
        /// <summary>
        /// Event action uuid
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// Event action status
        /// </summary>
        public FileActionEventActionStatus Status { get; set; }

        /// <summary>
        /// Current version number
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<long>))]
        public long Version { get; set; }
    }

    /// <summary>
    /// Model to represent event action polciy list sample
    /// </summary>
    [Serializable]
    public class EventActionListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Type of sample
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.PolicyEventActionListSample;

        /// <summary>
        /// List of entries
        /// </summary>
        public List<EventActionEntity> EventActionEntries { get; set; }

        /// <summary>
        /// Returns the string value concatenating all the property values on which the
        /// Hash needs to be computed
        /// </summary>
        /// <param name="stringBuilder">StringBuilder instance used by the caller for appending property values</param>
        /// <returns>The string that is concatenating all the property values</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Entries are hashed in list order, so reordering the same entries changes the hash; a
            // null list leaves the type alone.
            stringBuilder.Append(this.SampleType);
            if (this.EventActionEntries != null)
            {
                foreach (var entry in this.EventActionEntries)
                {
                    // Uuid, Status and Version run together without separators; the Guid's fixed
                    // length keeps it apart from the status.
                    stringBuilder.Append(entry.Uuid);
                    stringBuilder.Append(entry.Status);
                    stringBuilder.Append(entry.Version);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
