/*
 * Policy settings for a resource, serialized under snake_case names through DataContract, so
 * renaming the properties leaves the wire names unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy
{
    [DataContract]
    [ExcludeFromCodeCoverage]
    public class ResourcePolicy
    {
        [DataMember(Name = "is_required")]
        public bool IsRequired { get; set; }

        [DataMember(Name = "is_evm")]
        public bool IsEVM { get; set; }

        [DataMember(Name = "retry_count")]
        public int RetryCount { get; set; }

        /// <summary>
        /// The wire name is just timeout, but the property holds whole seconds.
        /// </summary>
        [DataMember(Name = "timeout")]
        public int TimeOutInSeconds { get; set; }

        /// <summary>
        /// A newly constructed instance starts at 1, unlike the other fields, which start at zero
        /// or false.
        /// </summary>
        [DataMember(Name = "retry_backoff")]
        public int RetryBackoffRate { get; set; } = 1;
    }
}
