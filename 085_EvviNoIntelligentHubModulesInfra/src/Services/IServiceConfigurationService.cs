using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Fetches service endpoints and server details and writes them into settings. Endpoint calls
    /// should finish before any call that reads those endpoints.
    /// </summary>
    public interface IServiceConfigurationService
    {
        /// <summary>
        /// make http request to the url stored in the settings and update settings with endpoints in greenbox contract
        /// this should be the only url we use to initialte authentication and after the endpoints are determined.
        /// </summary>
        Task<bool> GetAndSetAllEndpoints(string url);
        /// <summary>
        /// get and store the templated endpoints, without the priortity entitlement endpoints.(devices only)
        /// </summary>
        Task<bool> GetAndSetTemplatedEndpoints(string url);

        /// <summary>
        /// Loads the server info into settings.
        /// </summary>
        Task GetAndSetAwServerInfoAsync();
        Task GetAndSetAdapterInfoAsync();
        /// <summary>
        /// Stores whether the hydra feature is enabled.
        /// </summary>
        Task SetHubHydraEnabled();
    }
}
