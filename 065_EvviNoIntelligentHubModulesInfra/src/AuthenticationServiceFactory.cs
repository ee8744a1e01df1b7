using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.DI
{
    /// <summary>
    /// This class resolves the authentication type at runtime and injects the 
    /// dependency using ServiceProvider
    /// </summary>
    public class AuthenticationServiceFactory : IAuthenticationServiceFactory
    {
        /// <summary>
        /// Reads AppSettings.AuthenticationSource on every call, not in the constructor, so a
        /// source changed after startup picks the matching service on the next call.
        /// </summary>
        public AuthenticationServiceFactory(ILogger<AuthenticationServiceFactory> logger, IServiceProvider serviceProvider, IAppSettings appSettings)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(serviceProvider, nameof(serviceProvider));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            this.logger = logger;
            ServiceProvider = serviceProvider;
            AppSettings = appSettings;
        }

        #region properties
        /// <summary>
        /// Gets the logger
        /// </summary>
        public ILogger<AuthenticationServiceFactory> logger { get; }

        /// <summary>
        /// Gets the service provider
        /// </summary>
        IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// Gets the app settings
        /// </summary>
        IAppSettings AppSettings { get; }

        #endregion

        #region IAuthenticationServiceFactory Methods

        /// <summary>
        /// Method is used to identify and resolve the AuthenticationService type
        /// </summary>
        public IAuthenticationService GetAuthenticationService()
        {
            try
            {

                // Only UemAccess and Ws1Access are mapped; any other value is logged as a warning and
                // gives null, so callers must handle a null service.
                switch (AppSettings.AuthenticationSource)
                {
                    case AuthenticationSource.UemAccess:
                        // GetService returns null when the type is unregistered instead of
                        // throwing, so a missing registration also shows up as null here.
                        return this.ServiceProvider.GetService<IHubServicesAuthService>();

                    case AuthenticationSource.Ws1Access:
                        return this.ServiceProvider.GetService<IVidmAuthenticationService>();

                    default:
                        this.logger.LogWarning("AuthenticationService attempted to resolve an unknown type.");
                        return null;
                }

            }
            catch (Exception exception)
            {
                // Resolution failures are logged and swallowed; the caller receives null rather
                // than an exception.
                this.logger.LogError(exception, $"{nameof(this.GetAuthenticationService)}");
            }

            return null;
        }

        /// <summary>
        /// Method is used to identify and resolve the passed AuthenticationService type
        /// </summary>
        public T GetAuthenticationService<T>() where T : IAuthenticationService
        {
            // Resolves any registered T directly, bypassing the configured authentication source.
            try
            {
                return this.ServiceProvider.GetService<T>();

            }
            catch (Exception exception)
            {
                this.logger?.LogError(exception, $"{nameof(this.GetAuthenticationService)}");
            }

            // For a reference-type T this is null, the same failure result as the non-generic
            // overload.
            return default(T);
        }
        #endregion IAuthenticationServiceFactory Methods
    }
}
