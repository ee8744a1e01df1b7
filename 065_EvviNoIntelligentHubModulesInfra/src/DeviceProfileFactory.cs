/*
 * Resolves the device access service that matches an authentication source by looking it up in the
 * service provider under a name taken from the enum value. Any exception during that lookup is
 * logged and turned into a null result, so callers must be ready for null.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.DI
{
    /// <summary>
    /// это класс должен предоставлять services в зависимости от access profile
    /// </summary>
    public class DeviceProfileFactory : IDeviceProfileFactory
    {
        private readonly ILogger<DeviceProfileFactory> logger;
        private readonly IServiceProvider serviceProvider;

        public DeviceProfileFactory(ILogger<DeviceProfileFactory> logger, IServiceProvider serviceProvider)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(serviceProvider, nameof(serviceProvider));

            this.logger = logger;
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// does al abstaction under it
        /// </summary>
        public IDeviceAccessService GetAcessService(global::EvviNo.Hub.Sdk.Enums.AuthenticationSource authenticationSource)
        {
            try
            {
                // The name is the enum's ToString, which must match the name used when the service
                // was registered, so renaming an enum member changes the lookup key.
                return serviceProvider.GetService<IDeviceAccessService>(authenticationSource.ToString());
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(GetAcessService));
            }

            return null;
        }
    }
}
