using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.DataContract;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Free-text search over the catalog, cancellable through token.
    /// </summary>
    public interface ISearchEntitlementsApi
    {
        /// <summary>
        ///     Calls the catalog search API and waits for the results.
        /// </summary>
        /// <param name="searchText">The text to search by.</param>
        /// <param name="token">
        ///     Observes if operation is cancelled.
        ///     null throws ArgumentNullException.
        /// </param>
        /// <exception cref="System.OperationCanceledException">If user cancels the search operation, an exception is thrown</exception>
        Task<EntitlementRootobject> SearchEntitlementAsync(string searchText, CancellationToken token);
    }
}
