namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    /// <summary>
    /// Branch cache enablement status
    /// </summary>
    public enum BranchCacheEnablementStatus
    {
        /// <summary>
        /// BRANCH_CACHE_ENABLEMENT_STATUS_UNKNOWN
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("BRANCH_CACHE_ENABLEMENT_STATUS_UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Zero is reserved for Unknown, so a sample that never set this field reads as Unknown,
        /// not Disabled.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("DISABLED")]
        Disabled = 1,
        [global::Google.Protobuf.Reflection.OriginalName("ENABLED_NO_PEERS")]
        EnabledNoPeers = 2,
        /// <summary>
        /// EnabledNoPeers and EnabledWithPeers both mean the cache is on; only the latter means
        /// peers were available.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("ENABLED_WITH_PEERS")]
        EnabledWithPeers = 3,
        // The BranchCache sample reports them (next free numbers: the code does not settle them).
        Enabled = 4,
        DistributedCacheMode = 5,
    }
}
