using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Provider;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using FileInfo = EvviNo.Hub.Sdk.ClientPlatform.Api.FileInfo;
using EvviNo.Hub.Win32Agent.Common.Util;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// Factory class to get settings handlers for a client based on client name.
    /// </summary>
    public class SettingsHandlerFactory : ISettingsHandlerFactory
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<SettingsHandlerFactory> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsHandlerFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider instance.</param>
        /// <param name="logger">Logger instance.</param>
        public SettingsHandlerFactory(IServiceProvider serviceProvider, ILogger<SettingsHandlerFactory> logger)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            Enforce.NotNull(logger, nameof(logger));
            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the client handler for client based on location provided.
        /// </summary>
        /// <param name="location">Client assembly name (excluding the file extension).</param>
        /// <returns>A handler instance if found, null otherwise.</returns>
        public IClientSettingsHandler? GetSettingsHandler(string location)
        {
            try
            {
                // The location string is the key used to pick the handler, so each handler has to
                // be registered under the client's assembly name with no file extension.
                return this.serviceProvider.GetService<IClientSettingsHandler>(location);
            }
            catch (Exception ex)
            {
                // A failure while building the handler is logged with its location and reported as
                // null, the same result as having no handler registered.
                this.logger.LogError(ex, "Exception while creating instance of {pluginLocation}", location);
            }

            return null;
        }
    }
}
