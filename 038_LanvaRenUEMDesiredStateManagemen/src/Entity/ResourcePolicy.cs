using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Resource Policy class.
    /// </summary>
    [DataContract]
    public class ResourcePolicy
    {
        /// <summary>
        /// Gets or sets if the resource is required.
        /// </summary>
        [DataMember(Name = "is_required")]
        [JsonPropertyName("is_required")]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Gets or sets if the resource is EVM.
        /// </summary>
        [DataMember(Name = "is_evm")]
        [JsonPropertyName("is_evm")]
        public bool IsEVM { get; set; }

        /// <summary>
        /// Gets or sets how many retries of resource should be performed.
        /// </summary>
        [DataMember(Name = "retry_count")]
        [JsonPropertyName("retry_count")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int RetryCount { get; set; }

        /// <summary>
        /// Gets or sets timeout(sec) for a resource.
        /// </summary>
        [DataMember(Name = "timeout")]
        [JsonPropertyName("timeout")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int TimeOutInSeconds { get; set; }

        /// <summary>
        /// Gets or sets retry back of rate.
        /// </summary>
        [DataMember(Name = "retry_backoff")]
        [JsonPropertyName("retry_backoff")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int RetryBackoffRate { get; set; } = 1; // 1 hours as default
    }
}
