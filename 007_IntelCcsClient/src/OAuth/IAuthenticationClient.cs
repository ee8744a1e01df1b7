/*
 * Declares a single cancellable asynchronous call that yields a TokenResponse.
 */
using Intel.Ccs.Client.Wrappers;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;

namespace Intel.Ccs.Client.OAuth
{
    /// <summary>
    /// OAUTH client interface.
    /// </summary>
    internal interface IAuthenticationClient
    {
        Task<TokenResponse> GetTokenAsync(CancellationToken cancellationToken);
    }
}
