namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Authentication through the hub services, signing in with a one time token.
    /// </summary>
    public interface IHubServicesAuthService : IAuthenticationService
    {
    }
}
