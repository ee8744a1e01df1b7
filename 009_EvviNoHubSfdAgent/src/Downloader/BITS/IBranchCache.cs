using EvviNo.Hub.SfdAgent.Configuration;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    public interface IBranchCache
    {
        /// <summary>
        /// Saves the branch cache statistics for a given content manifest and source type.
        /// </summary>
        /// <param name="cmRecord">Content Manifest State Record.</param>
        /// <param name="bytesFromCache">Number of bytes obtained from the BranchCache.</param>
        /// <param name="bytesFromServer">Number of bytes downloaded from the DM website server.</param>
        /// <param name="downloadedFromPeer">`true` if content is downloaded from a peer; otherwise `false`.</param>
        /// <param name="serviceEnabled">Is HubSvc BranchCache enabled.</param>
        /// <param name="downloadSourceTypes">DownloadSourceTypes.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool SaveBranchCacheStatistics(IStateRecord cmRecord, long bytesFromCache, long bytesFromServer, bool downloadedFromPeer, bool serviceEnabled, DownloadSourceTypes downloadSourceTypes);

        /// <summary>
        /// Gets the HubSvc BranchCache enabled registry value, if present.
        /// </summary>
        /// <param name="enabled">Returns the BranchCache service enabled flag.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool GetBranchCacheServiceEnableValue(out bool enabled);
    }
}
