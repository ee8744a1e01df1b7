using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Services
{
    /// <summary>
    /// Interface to handle token validation
    /// </summary>
    public interface ITokenValidatorService
    {
        /// <summary>
        /// Gets cookies
        /// </summary>
        Dictionary<string, Cookie> Cookies { get; }

        /// <summary>
        ///     Provides InIt code that must be called at the start of the functional
        ///     flow. This method will be called from HubSdkService.InIt().
        /// </summary>
        /// <param name="httpMessageHandler"></param>
        /// <returns></returns>
        Task<(IdmToken, string)> ValidateTokensAsync(HttpMessageHandler httpMessageHandler);
    }
}
