using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Tenant customization API client interface.
/// </summary>
public interface ITenantCustomizationApi
{
    /// <summary>
    /// Calls the tenant customization API asynchronous.
    /// </summary>
    /// <returns>TenantCustomization response.</returns>
    Task<HttpResponseMessage> CallTenantCustomizationApiAsync(bool refreshCache = false);
}
