#nullable enable
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.DataContract;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Loads the hub landing page. The optional flags widen what the response includes.
    /// </summary>
    public interface IHubLandingApi
    {
        /// <summary>
        ///     Gets the hublanding
        /// </summary>
        /// <param name="refreshCache">If true, it will clear out the cache and make a call to the hublanding.</param>
        /// <param name="token">
        ///     Observes if operation is cancelled.
        ///     null throws ArgumentNullException.
        /// </param>
        /// <exception cref="System.OperationCanceledException">If user cancels the search operation, an exception is thrown</exception>
        Task<HubLandingV3?> GetHubLandingAsync(CancellationToken token,
                                               bool refreshCache = false,
                                               bool includeEntitlements = false,
                                               bool includeCatalogCustomizationConfigs = false,
                                               bool webClipInstallationSupported = false);
    }
}
