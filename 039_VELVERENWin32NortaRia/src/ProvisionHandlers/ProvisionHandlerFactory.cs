/*
 * Resolves a provision handler from the service provider by a string key built from the
 * ProvisionProductEnum value. When resolution throws, the error is logged and null is returned.
 */
namespace VELVEREN.Win32.NortaRia.ProvisionHandlers
{
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using System;
    using Agent.Entity;
    using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
    using Microsoft.Extensions.Logging;

    public class ProvisionHandlerFactory : IProvisionHandlerFactory
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<ProvisionHandlerFactory> logger;

        public ProvisionHandlerFactory(IServiceProvider serviceProvider, ILogger<ProvisionHandlerFactory> logger)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));

            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        public IProvisionHandler CreateObject(ProvisionProductEnum provisionJobEnum)
        {
            try
            {
                // For example, FileAction resolves the key "ProvisionProductEnum.FileAction", so
                // registrations must use this exact format.
                return serviceProvider.GetService<IProvisionHandler>($"{nameof(ProvisionProductEnum)}.{provisionJobEnum.ToString()}");
            }
            catch (Exception exception)
            {
                // Resolution failures are not rethrown, so callers must be ready for a null
                // handler.
                this.logger.LogError(exception, "Unable to resolve Provision Handler for {provisionJobEnum}", provisionJobEnum);
            }

            return null;
        }
    }
}
