/*
 * Resolves the fetcher for a user attribute from the service provider, using the enum member's
 * name as the registration key.
 */
using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    /// <inheritdoc />
    internal class FetchUserAttributeFactory : IFetchUserAttributeFactory
    {
        private readonly IServiceProvider serviceProvider;

        public FetchUserAttributeFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc />
        public IFetchUserAttribute GetInstance(UserAttribute userAttribute)
        {
            // For UserAttribute.Upn the key is "Upn". Renaming an enum member changes its key, so
            // the registration names have to change with it.
            return this.serviceProvider.GetService<IFetchUserAttribute>($"{userAttribute}");
        }
    }
}
