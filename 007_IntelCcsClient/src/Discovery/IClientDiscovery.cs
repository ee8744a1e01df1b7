using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Discovery
{
    /// <summary>
    /// The client library discovery service that performs API calls.
    /// </summary>
    public interface IClientDiscovery
    {
        /// <summary>
        /// Performs a CCS request to discover the client library as a JSON string.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task result, the discovery JSON.</returns>
        Task<string> GetJsonAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Performs a CCS request to discover the client library.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task result, the discovery result.</returns>
        Task<ClientDiscoveryResult> GetAsync(CancellationToken cancellationToken = default);
    }
}
