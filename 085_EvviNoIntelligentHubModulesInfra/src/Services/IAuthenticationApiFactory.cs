using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// interface for resolving authentication api dependencies
    /// </summary>
    public interface IAuthenticationApiFactory
    {
        /// <summary>
        /// Gets the <see cref="IAuthenticationApi"/> corresponding to the authProvider for the instance
        /// </summary>
        /// <returns></returns>
        IAuthenticationApi GetAuthenticationApi();
    }
}
