/*
 * Contract for fetching a bearer token string asynchronously, honoring a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IBearerToken
  {
    Task<string> GetBearerTokenAsync(CancellationToken cancellationToken);
  }
}
