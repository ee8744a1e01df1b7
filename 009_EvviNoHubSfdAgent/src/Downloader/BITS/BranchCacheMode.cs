namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    /// <summary>
    /// Defines the branch cache mode.
    /// </summary>
    internal enum BranchCacheMode
    {
        /// <summary>
        /// Disabled BranchCache caching.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// BranchCache caching is enabled, but will not attempt to retrieve the content
        /// from other peers.
        /// </summary>
        EnabledNoPeers,

        /// <summary>
        /// BranchCache caching is enabled, and will attempt to retrieve the content from
        /// other peers if this is a distributed cache.
        /// </summary>
        EnabledWithPeers
    }
}
