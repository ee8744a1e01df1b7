using System.Threading.Tasks;
using System.Threading;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// App details Api client interface.
/// </summary>
public interface IAppDetailsApi
{
    /// <summary>
    /// Gets app details.
    /// </summary>
    /// <param name="appId">AppId param.</param>
    /// <param name="token">CancellationTokenrequest cancellation token.</param>
    /// <returns>AppDetails.</returns>
    Task<AppDetails> GetAppDetailsAsync(string appId, CancellationToken token);
}
