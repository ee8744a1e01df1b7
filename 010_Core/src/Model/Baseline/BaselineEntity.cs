using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Core.Model.Baseline
{
    /// <summary>
    /// Baseline profile info
    /// </summary>
    /// <remarks>
    /// Information regarding the latest baseline profile info is stored and
    /// used to save into the datastore for further business logic purpose 
    /// </remarks>
    public class BaselineEntity
    {
        /// <summary>
        /// Latest baseline profile udid
        /// </summary>
        [JsonProperty("uuid")]
        public System.Guid BaselineUuid { get; set; }

        /// <summary>
        /// Latest baseline profile name
        /// </summary>
        [JsonProperty("name")]
        public string BaselineName { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Status Status { get; set; }

        /// <summary>
        /// Latest baseline version
        /// </summary>
        [JsonProperty("version")]
        public int BaselineVersion { get; set; }

        /// <summary>
        /// Hash of the baseline profile payload
        /// </summary>
        [JsonProperty("hash")]
        public string BaselineHash { get; set; }

        /// <summary>
        /// If true prereq not met to install the remediation of the baseline
        /// </summary>
        [JsonProperty("has_prerequisite_failures")]
        public bool HasPrerequisiteFailures { get; set; }

        /// <summary>
        /// HashAlgorithm
        /// </summary>
        [JsonProperty("hash_algorithm")]
        [JsonConverter(typeof(StringEnumConverter))]
        public HashAlgorithm HashAlgorithm { get; set; }
    }
}
