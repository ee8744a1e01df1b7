/*
 * Chooses the authentication API implementation at run time from the device's configured
 * authentication source. It resolves the matching interface from the dependency injection
 * container on each call. It returns null when the source has no mapping, the service is not
 * registered, or resolving it throws.
 */
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

public class
    AuthenticationApiFactoryMicrosoftDependecyInjection : IAuthenticationApiFactory
{
    #region private

    private IDeviceSettings DeviceSettings { get; }
    private IServiceProvider ServiceProvider { get; }

    #endregion private

    #region Constructors

    public AuthenticationApiFactoryMicrosoftDependecyInjection(
        IDeviceSettings deviceSettings,
        IServiceProvider serviceProvider)
    {
        Validator.ValidateObject(deviceSettings, nameof(deviceSettings));
        Validator.ValidateObject(serviceProvider, nameof(serviceProvider));

        DeviceSettings = deviceSettings;
        ServiceProvider = serviceProvider;
    }

    #endregion Constructors

    #region Public methods and Operators

    public IAuthenticationApi? GetAuthenticationApi()
    {
        AuthenticationSource authenticationSource = DeviceSettings.AuthenticationSource;
        try
        {
            // Only UemAccess and Ws1Access map to an implementation, and any other source value
            // falls through to null. GetService returns null for an unregistered type, and the as
            // cast also yields null.
            switch (authenticationSource)
            {
                case AuthenticationSource.UemAccess:
                    return ServiceProvider.GetService(typeof(IHubServicesAuthenticationApi)) as
                        IHubServicesAuthenticationApi;
                case AuthenticationSource.Ws1Access:
                    return ServiceProvider.GetService(typeof(IVidmAuthenticationApi)) as IVidmAuthenticationApi;
            }
        }
        catch
        {
        }

        return null;
    }

    #endregion Public methods and Operators
}
