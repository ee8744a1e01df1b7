using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Service discovery calls. The non-auth group runs before sign-in, and the auth group requires
    /// a signed-in client.
    /// </summary>
    public interface IServiceConfigurationApi
    {
#region Non-Auth Calls

        /// <summary>
        ///     Calling main endpoint and getting the info from the GreenBox.
        /// </summary>
        Task<HttpResponseMessage> GetAllEndpoints(string url);

        /// <summary>
        ///     Calling main endpoint and getting the info from the GreenBox.
        /// </summary>
        Task<HttpResponseMessage> GetAllEndpoints(Uri uri);

        /// <summary>
        ///     Method used to get all the Middleware endpoints.
        /// </summary>
        Task<HttpResponseMessage> GetAwServerInfoAsync();

        /// <summary>
        ///     Method used to request All endpoints from Service Discovery
        /// </summary>
        Task<HttpResponseMessage> GetAdapterInfoAsync();

#endregion

#region Auth Calls

        /// <summary>
        ///     Calling main endpoint and getting the info from the GreenBox.
        /// </summary>
        Task<HttpResponseMessage> GetAllEndpointsAuth(string url);

        /// <summary>
        ///     Calling main endpoint and getting the info from the GreenBox.
        /// </summary>
        Task<HttpResponseMessage> GetAllEndpointsAuth(Uri uri);

        /// <summary>
        ///     Method used to get all the Middleware endpoints from Authenticated service discovery endpoints
        /// </summary>
        Task<HttpResponseMessage> GetAwServerAuthInfoAsync();

#endregion
    }
}
