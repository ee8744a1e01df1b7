using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Entitlement API clent interface.
/// </summary>
public interface IEntitlementApi
{
    /// <summary>
    /// Gets entitlements asynchronous.
    /// </summary>
    /// <param name="refresh">Boolean value to determine if cached data should be used or new call should be hit to get latest data.</param>
    /// <param name="token">CancellationToken.</param>
    /// <param name="includeAVEntitlements">Flag to get WUPA apps</param>
    /// <returns>EntitlementRootobject.</returns>
    Task<EntitlementRootobject> GetEntitlementAsyncV3(bool refresh, CancellationToken token, bool includeAVEntitlements = false);

    /// <summary>
    /// Create approval request for an app.
    /// </summary>
    /// <param name="entitlement">Entitlement</param>
    /// <returns>HttpResponseMessage.</returns>
    Task<HttpResponseMessage> CreateAppApprovalRequestAsync(EntitlementTile entitlement);
}
