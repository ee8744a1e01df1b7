using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.OAuth
{
    internal interface IAuthenticationUriProvider
    {
        /// <summary>
        /// Gets the token endpoint asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task which ultimately returns a string with the token endpoint.</returns>
        Task<System.Uri> GetTokenEndpointAsync(CancellationToken cancellationToken);
    }
}
