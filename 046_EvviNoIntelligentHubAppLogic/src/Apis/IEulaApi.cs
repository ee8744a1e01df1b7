using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Eula Api client interface.
/// </summary>
public interface IEulaApi
{
    /// <summary>
    /// Get Eula content
    /// </summary>
    /// <param name="deviceUDID">Device UUID</param>
    /// <param name="eulaUUID">Eula UUID</param>
    /// <returns>Eula content</returns>
    Task<AppEulaDetail> GetPendingEulaContentAsync(string deviceUDID, string eulaUUID);

    /// <summary>
    /// Hand eula User action
    /// </summary>
    /// <param name="deviceUDID">Device UUID</param>
    /// <param name="eulaUUID">Eula UUID</param>
    /// <param name="payload">App eula use action payload</param>
    /// <returns>Return true if success</returns>
    Task<bool> HandleAppEulaUserActionAsync(string deviceUDID, string eulaUUID, AppEulaUserActionPayload payload);
}
