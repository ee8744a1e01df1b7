using EvviNo.Hub.Sdk.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// This interface is used to return the instance of IDeviceAccessService depending on
    /// auth source.
    /// </summary>
    public interface IDeviceProfileFactory
    {
        /// <summary>
        /// Gets auth service based on authentication source
        /// </summary>
        /// <param name="authenticationSource">An identity provider that handled authentication (e.g. Vidm, Azure, user setting, etc.)</param>
        /// <returns>A specific authentication service</returns>
        IDeviceAccessService GetAcessService(AuthenticationSource authenticationSource);
    }
}
