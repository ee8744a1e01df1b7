using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Branding Api client interface.
/// </summary>
public interface IBrandingApi
{
    /// <summary>
    /// Get branding information.
    /// </summary>
    /// <returns>HttpResponseMessage.</returns>
    Task<HttpResponseMessage> GetBrandingAsync();

    /// <summary>
    /// Get branding information for auth tenant.
    /// </summary>
    /// <returns>HttpResponseMessage.</returns>
    Task<HttpResponseMessage> GetBrandingAuthAsync();
}
