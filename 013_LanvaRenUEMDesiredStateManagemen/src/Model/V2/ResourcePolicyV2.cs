using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// How an overridden resource is applied.
    /// </summary>
    [DataContract(Name = "ResourcePolicyV2")]
    public class ResourcePolicyV2
    {
        [DataMember(Name = "is_required", EmitDefaultValue = true)]
        public bool IsRequired { get; set; }

        [DataMember(Name = "is_evm", EmitDefaultValue = true)]
        public bool IsEvm { get; set; }

        [DataMember(Name = "retry_count", EmitDefaultValue = true)]
        public int RetryCount { get; set; }

        [DataMember(Name = "retry_backoff", EmitDefaultValue = true)]
        public int RetryBackoff { get; set; }

        [DataMember(Name = "timeout", EmitDefaultValue = true)]
        public int Timeout { get; set; }
    }
}
