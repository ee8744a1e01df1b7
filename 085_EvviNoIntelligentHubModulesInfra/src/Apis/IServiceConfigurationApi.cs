using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Service discovery calls; the caller reads the raw responses.
    /// </summary>
    public interface IServiceConfigurationApi
    {
        /// <summary>
        /// Gets the endpoints the catalog publishes before sign-in.
        /// </summary>
        Task<HttpResponseMessage> GetAllEndpoints(Uri uri);

        /// <summary>
        /// Gets the endpoints the catalog publishes to a signed-in client.
        /// </summary>
        Task<HttpResponseMessage> GetAllEndpointsAuth(Uri uri);

        Task<HttpResponseMessage> GetAwServerInfoAsync();

        Task<HttpResponseMessage> GetAdapterInfoAsync();
    }
}
