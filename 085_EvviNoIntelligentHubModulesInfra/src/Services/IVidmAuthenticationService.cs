using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// an Interface that will generate the correct url to host in a WebView to start authentication operations from vidm
    /// </summary>
    public interface IVidmAuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// the entry point to generate the uri to pass to the WebView, uses async because the GB 2.0 pattern requires API call to greenbox
        /// for any sort of url.
        /// </summary>
        Task<Uri> CreateAuthenticationUri();

        /// <summary>
        /// Creates an authentication Uri with an existing VIDM user
        /// </summary>
        /// <param name="isDeviceEnrollmentFlow">bool indicating if user is currently in device enrollment flow</param>
        /// <returns>single use Uri used to perform VIDM authentication and return an authentication code</returns>
        Task<Uri> CreateAuthenticationWithExistingUser(bool isDeviceEnrollmentFlow = false);
        /// <summary>
        /// the entry point for redirects back to the Hub bootstrapper, we can grab either the: access token, refresh token or code and either process or convert to another one.
        /// </summary>
        Task<AuthenticationRegistrationErrorCodes> GetAccessToken(string code, string activationCode);

        /// <summary>
        /// method to retrieve the external Id (domain\username) of the user currently enrolled
        /// </summary>
        /// <returns></returns>
        Task<string> GetExternalId();

       /// <summary>
       /// an entry point for specifically starting sso from the native application, regular authentication is started with the 
       /// GetAccessToken method which is called from the hub bootstrapper upon redirect from webview back into our native app.
       /// </summary>     
        Task<AuthenticationRegistrationErrorCodes> GetAccessTokenAndUcc(string code, string activationCode);

        /// <summary>
        ///  Gets cookies
        /// </summary>
        /// <returns></returns>
        Task<AuthenticationRegistrationErrorCodes> GetUserContextCookie();

        /// <summary>
        /// Returns the domain OG mapping for the customer.
        /// </summary>
        /// <returns></returns>
        Task<List<string>> GetDomainOgMapping();
    }
}
