using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Represent Interface App Details API.
/// </summary>
public interface IAppDetailsApi
{
    /// <summary>
    /// Gets the app details for an app entitlement based on parameter type app identifier.
    /// </summary>
    /// <param name="appId">Unique identifier of Entitlement.</param>
    /// <param name="token">Cancellation token.</param>
    /// <returns>A task containing App details.</returns>
    public Task<AppDetails> GetAppDetailsAsync(string appId, CancellationToken token);
}
