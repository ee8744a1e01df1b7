using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.DataContract;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Catalog entitlement retrieval in two API versions with the same contract. Cancellation is
    /// raised as OperationCanceledException.
    /// </summary>
    public interface IEntitlementApi
    {
        /// <summary>
        ///     Calls the catalog search API to get the entitlements since catalog creation and waits for the attempt to be done.
        /// </summary>
        /// <param name="refresh">If true, it will not cache the response.</param>
        /// <param name="token">
        ///     Observes if operation is cancelled.
        ///     null throws ArgumentNullException.
        /// </param>
        /// <exception cref="System.OperationCanceledException">If user cancels the search operation, an exception is thrown</exception>
        Task<EntitlementRootobject> GetEntitlementAsync(bool refresh, CancellationToken token);

        /// <summary>
        ///     Calls the catalog search API to get the entitlements since catalog creation and waits for the attempt to be done.
        /// </summary>
        /// <param name="refresh">If true, it will not cache the response.</param>
        /// <param name="token">
        ///     Observes if operation is cancelled.
        ///     null throws ArgumentNullException.
        /// </param>
        /// <exception cref="System.OperationCanceledException">If user cancels the search operation, an exception is thrown</exception>
        Task<EntitlementRootobject> GetEntitlementAsyncV2(bool refresh, CancellationToken token);
    }
}
