using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Extensions;
using VELVEREN.Win32.AppManagerBusiness.Parsers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using Microsoft.Extensions.DependencyInjection;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Provision parser factory.
    /// </summary>
    public class ProvisionParserFactory : IProvisionParserFactory
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisionParserFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">service provider.</param>
        public ProvisionParserFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc/>
        public IProvisionParser CreateObject(ProvisionEnum provisionEnum)
        {
            // Parsers are resolved by key "ProvisionParser." plus the enum member name; lookup
            // failure returns null.
            try
            {
                // To be used in Service constructor for creating an object
                return serviceProvider.GetService<IProvisionParser>($"ProvisionParser.{provisionEnum.GetEnumMemberName()}") ?? null;
            }
            catch (Exception)
            {
                // Null value returned as 'CommandParser' will be invalid for some commands
                return null;
            }
        }
    }
}
