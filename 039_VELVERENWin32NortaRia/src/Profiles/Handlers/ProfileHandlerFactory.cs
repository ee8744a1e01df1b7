using System;

using Microsoft.Extensions.DependencyInjection;

using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

using VELVEREN.Win32.Agent.Entity.Profiles;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.Profiles.Handlers
{
    /// <summary>
    /// Factory class to create profile handler object.
    /// </summary>
    public class ProfileHandlerFactory : IProfileHandlerFactory
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes an instance of the <see cref="ProfileHandlerFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider instance providing the implementations.</param>
        public ProfileHandlerFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));

            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Creates an instance of ProfileHandler based upon the input
        /// characteristic.
        /// </summary>
        /// <param name="characteristic">Profile characteristic.</param>
        /// <returns>Object of type IProfileHandler.</returns>
        public IProfileHandler CreateObject(Characteristic characteristic)
        {
            try
            {
                return serviceProvider.GetService<IProfileHandler>("ProfileConstants." + characteristic.Type);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
