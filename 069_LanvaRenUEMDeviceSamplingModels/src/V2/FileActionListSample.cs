using System;
using System.Collections.Generic;
using System.Text;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// File entries for this sample type
    /// </summary>
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class FileActionEntity
    {
        /// <summary>
        /// Action uuid
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// Status of the action
        /// </summary>
        public FileActionEventActionStatus Status { get; set; }

        /// <summary>
        /// Current version for this action
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<short>))]
        public short Version { get; set; }
    }

    /// <summary>
    /// Model to represent file action polciy list sample
    /// </summary>
    [Serializable]
    public class FileActionListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Type of sample
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.PolicyProductListSamples;

        /// <summary>
        /// Entries for the policy product list
        /// </summary>
        public List<FileActionEntity> FileActionEntries { get; set; }

        /// <summary>
        /// Returns the string value concatenating all the property values on which the
        /// Hash needs to be computed
        /// </summary>
        /// <param name="stringBuilder">StringBuilder instance used by the caller for appending property values</param>
        /// <returns>The string that is concatenating all the property values</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // A null entry list hashes as the type alone, the same as an empty one.
            stringBuilder.Append(this.SampleType);
            if (this.FileActionEntries != null)
            {
                // Entries are hashed in order, so reordering them counts as a change.
                foreach (var entry in this.FileActionEntries)
                {
                    stringBuilder.Append(entry.Uuid);
                    stringBuilder.Append(entry.Status);
                    // Version here is a short, so only values up to 32767 fit; a larger number is
                    // out of range for a short.
                    stringBuilder.Append(entry.Version);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
