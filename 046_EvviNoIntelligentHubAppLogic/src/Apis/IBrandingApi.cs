using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Represent Branding API.
/// </summary>
public interface IBrandingApi
{
    /// <summary>
    /// Gets Branding info asynchronously using GreenBoxAuth client
    /// </summary>
    /// <returns>A task containing HttpResponseMessage.</returns>
    public Task<HttpResponseMessage> GetBrandingAuthAsync();

    /// <summary>
    /// Gets Branding info asynchronously.
    /// </summary>
    /// <returns>A task containing HttpResponseMessage.</returns>
    public Task<HttpResponseMessage> GetBrandingAsync();
}
