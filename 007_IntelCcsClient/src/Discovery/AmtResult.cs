using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Discovery
{
    public class AmtResult
    {
        /// <summary>
        /// Indicates if AMT is enabled.
        /// </summary>
        [JsonPropertyName("AMTEnabled")] 
        public bool AmtEnabled { get; }

        /// <summary>
        /// Indicates if AMT is in full manageability mode.
        /// </summary>
        [JsonPropertyName("FullManageability")]
        public bool FullManageability { get; }
        
        /// <summary>
        /// Indicates if AMT is in standard manageability mode.
        /// </summary>
        [JsonPropertyName("StdManageability")]
        public bool StdManageability { get; }
        
        /// <summary>
        /// Indicates if AMT supports KVM.
        /// </summary>
        [JsonPropertyName("KVMSupported")]
        public bool KvmSupported { get;}

        [JsonConstructor]
        internal AmtResult(bool amtEnabled, bool fullManageability, bool stdManageability, bool kvmSupported)
        {
            AmtEnabled = amtEnabled;
            FullManageability = fullManageability;
            StdManageability = stdManageability;
            KvmSupported = kvmSupported;
        }
    }
}
