/*
 * Asynchronously fetches the combined Settings object, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Abstractions
{
  public interface ISettingsProvider
  {
    Task<Settings> GetSettingsAsync(CancellationToken cancellationToken);
  }
}
