namespace EvviNo.IntelligentHub.App.Logic.Apis;

using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

/// <summary>
/// Hub landing API client interface.
/// </summary>
public interface IHubLandingApi
{
    /// <summary>
    /// Gets Hub landing API asynchronous; returns JSON new response.
    /// </summary>
    /// <param name="token">Cancel token.</param>
    /// <param name="refreshCache">Indicates whether cache needs to be refreshed.</param>
    /// <param name="includeEntitlements">Indicates whether entitlements need to be included in the response or not.</param>
    /// <param name="includeCatalogCustomizationConfigs">Indicates whether catalog customization Configs needs to be included in the response or not.</param>
    /// <param name="webClipInstallationSupported">
    /// Indicates if native webclip is supported or not. Pass 'true' if native webclip is supported to avoid GUEST GPS
    /// entitlements for Android Work Profile Native webclip upon installation.
    /// </param>
    /// <returns><see cref="HubLandingV4" /></returns>
    Task<HubLandingV4> GetHubLandingAsync(CancellationToken token, bool refreshCache = false, bool includeEntitlements = false, bool includeCatalogCustomizationConfigs = false, bool webClipInstallationSupported = false, bool includeTitanEntitlements = false, bool includeAVEntitlements = false);
}
