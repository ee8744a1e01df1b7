/*
 * Resolves an IAuthenticationService; the generic overload returns a caller-chosen type
 * constrained to that interface.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    public interface IAuthenticationServiceFactory
    {
        IAuthenticationService GetAuthenticationService();

        T GetAuthenticationService<T>() where T : IAuthenticationService;
    }
}
