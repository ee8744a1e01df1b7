using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Deployment.Runtime;

namespace EvviNo.Hub.SfdAgent.Downloader
{
    /// <summary>
    /// Runnable OnDemand Sync and fill Operation Queue with GSX and update GSD data.
    /// </summary>
    public interface IRefreshAppDetails
    {
        /// <summary>
        /// Assigns and Blocks available apps. Get latest Application Details and Refresh Catalog
        /// </summary>
        /// <returns>
        ///   <see cref="RefreshAppDetailsResult" />
        /// </returns>
        Task<RefreshAppDetailsResult> RefreshAppDetailsAsync();
    }
}
