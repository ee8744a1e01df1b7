#nullable enable
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Shared sign-in session operations: the user context cookie, logout and access token renewal.
    /// </summary>
    public interface IAuthenticationApi
    {
        /// <summary>
        /// Makes a request to the cookie setting endpoint and extracts the intercepted cookie from the response
        /// and returns it as a string.
        /// </summary>
        Task<string?> GetUserContextCookie();

        /// <summary>
        /// Makes a request to the endpoint to set the cookie with the provided http client.
        /// </summary>
        /// <param name="httpClient">The http client to use to make the request to the endpoint.</param>
        Task<string?> GetUserContextCookie(System.Net.Http.HttpClient httpClient);

        /// <summary>
        /// Logs out the user from the current device.
        /// </summary>
        Task<bool> LogoutFromGreenbox();

        /// <summary>
        /// Renew accesstoken asynchronous
        /// </summary>
        Task<bool> RenewAccessTokenAsync();

        /// <summary>
        /// Renews the access token using the provided http client.
        /// </summary>
        /// <param name="client">The http client instance to use to make the request for Token renewal.</param>
        Task<IdmToken?> RenewAccessTokenAsync(System.Net.Http.HttpClient client);
    }
}
