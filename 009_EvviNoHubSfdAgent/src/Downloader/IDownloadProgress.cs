using System;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Downloader
{
    public interface IDownloadProgress
    {
        /// <summary>
        /// Called when the download activities are received and applied
        /// </summary>
        /// <param name="contentId">Content identifier.</param>
        /// <param name="bytesTransferred">Bytes transferred.</param>
        /// <param name="bytesTotal">Total bytes.</param>
        /// <param name="sourceType">Source Type.</param>
        /// <param name="sourceUrl">Source Url.</param>
        void OnDownloadProgress(Guid contentId, UInt64 bytesTransferred, UInt64 bytesTotal, SourceType sourceType, string sourceUrl);
    }
}
