/*
 * Maps a device queue command type to the handler that executes it, resolving handlers from the
 * service provider by a string key built from the enum value. The workflow execution command is
 * gated by the WORKFLOW feature flag. The caller gets an UnknownCommandHandler instead of null in
 * three cases: the flag is off, no handler is registered under the key, or resolution throws. A
 * returned handler is therefore never null, and callers can invoke ProcessCommandAsync on it
 * directly.
 */
using System;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.FeatureHelper;

using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// The CommandHandlerFactory class
    /// </summary>
    /// <seealso cref="AW.Win32.NortaRia.CommandHandlers.ICommandHandlerFactory" />
    public class CommandHandlerFactory : ICommandHandlerFactory
    {
        /// <summary>
        /// The service provider
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<CommandHandlerFactory> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandHandlerFactory" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="logger">The logger.</param>
        public CommandHandlerFactory(IServiceProvider serviceProvider, ILogger<CommandHandlerFactory> logger)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            Enforce.NotNull(logger, nameof(logger));

            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Creates the object.
        /// </summary>
        /// <param name="deviceQueueCommandType">Type of the device queue command.</param>
        /// <returns>ICommandHandler</returns>
        public ICommandHandler CreateObject(DeviceQueueCommandType deviceQueueCommandType)
        {
            // Resolved on each call and outside the try block, because both fallback paths need it
            // to build the logger for UnknownCommandHandler.
            ILoggerFactory loggerFactory = this.serviceProvider.GetService<ILoggerFactory>();
            var featureHelper = this.serviceProvider.GetService<IFeatureHelper>();
            try
            {
                if (deviceQueueCommandType == DeviceQueueCommandType.DeviceWorkFlowExecuteCommand)
                {
                    // The second argument is the value used when the feature key has no setting,
                    // so workflow commands fall back to the unknown handler unless the feature is
                    // turned on.
                    if (!featureHelper.GetFeatureKeyValue("WORKFLOW", false))
                    {
                        return new UnknownCommandHandler(loggerFactory.CreateLogger<UnknownCommandHandler>());
                    }
                }

                // Handlers are looked up under keys of the form type name, dot, enum member name.
                // For example, DeviceUserReassignmentCommand resolves the key
                // "DeviceQueueCommandType.DeviceUserReassignmentCommand", so a registration must
                // use exactly that text.
                var commandHandler = this.serviceProvider.GetService<ICommandHandler>(string.Format("{0}.{1}", "DeviceQueueCommandType", deviceQueueCommandType));
                if (commandHandler != null)
                {
                    return commandHandler;
                }
            }
            catch (Exception exception)
            {
                // Resolution errors are logged and not rethrown. Control then falls through to the
                // unknown handler below, so a faulty registration degrades to an unhandled command
                // instead of an exception.
                this.logger.LogError(exception, "Unable to resolve Command Handler for {deviceQueueCommandType}", deviceQueueCommandType);
            }

            return new UnknownCommandHandler(loggerFactory.CreateLogger<UnknownCommandHandler>());
        }
    }
}
