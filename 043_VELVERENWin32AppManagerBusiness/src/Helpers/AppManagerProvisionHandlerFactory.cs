using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Extensions;
using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using Microsoft.Extensions.DependencyInjection;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Factory class for handlers based on process.
    /// </summary>
    public class AppManagerProvisionHandlerFactory : IAppManagerProvisionHandlerFactory
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppManagerProvisionHandlerFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">service provider.</param>
        public AppManagerProvisionHandlerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc/>
        public IProvisionHandler CreateObject(ProvisionEnum provisionEnum)
        {
            // Handlers are resolved by key "ProvisionHandler." plus the enum member name; a
            // missing registration or resolution error yields null, which callers treat as "skip
            // this action".
            try
            {
                // To be used in Service constructor for creating an object
                return serviceProvider.GetService<IProvisionHandler>($"ProvisionHandler.{provisionEnum.GetEnumMemberName()}") ?? null;
            }
            catch (Exception)
            {
                // Null value returned as 'CommandHandler' will be invalid for some commands
                return null;
            }
        }
    }
}
