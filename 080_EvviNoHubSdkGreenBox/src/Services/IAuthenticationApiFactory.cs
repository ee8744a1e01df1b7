using EvviNo.Hub.Sdk.GreenBox.Apis;

namespace EvviNo.Hub.Sdk.GreenBox.Services
{
    /// <summary>
    /// Factory to build service implementations of IAuthenticationApi
    /// </summary>
    public interface IAuthenticationApiFactory
    {
        /// <summary>
        /// Gets the authentication API base of the current authentication provider
        /// </summary>
        /// <returns>IAuthenticationApi</returns>
        IAuthenticationApi GetAuthenticationApi();
    }
}
