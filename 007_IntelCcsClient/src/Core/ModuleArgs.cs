/*
 * Immutable bundle of per-run inputs handed to each module's ExecuteAsync. The constructor
 * validates the arguments and stores them in read-only properties.
 */
using System;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Core
{
    internal class ModuleArgs : IModuleArgs
    {
        /// <inheritdoc />
        public Uri TargetApi { get; }

        /// <inheritdoc />
        public string DeviceId { get; }

        /// <inheritdoc />
        public bool IsForcedExecution { get; }

        /// <inheritdoc />
        public LogLevel LogLevel { get; }

        /// <inheritdoc />
        public IModuleExecutionProperties Properties { get; }

        /// <inheritdoc />
        public IBearerToken BearerToken { get; }

        public ModuleArgs(Uri targetApi, string deviceId, bool isForcedExecution,
            IModuleExecutionProperties moduleExecutionProperties, LogLevel logLevel, IBearerToken bearerToken)
        {
            // The device id is checked before any other argument, so a blank id raises
            // ArgumentException even when other arguments are also null. Whitespace-only values
            // such as " " are rejected too.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(deviceId));
            }

            DeviceId = deviceId;
            IsForcedExecution = isForcedExecution;
            TargetApi = targetApi ?? throw new ArgumentNullException(nameof(targetApi));
            Properties = moduleExecutionProperties ?? throw new ArgumentNullException(nameof(moduleExecutionProperties));
            // The log level is stored without validation; ModuleRunner passes the client's
            // configured level here.
            LogLevel = logLevel;
            BearerToken = bearerToken ?? throw new ArgumentNullException(nameof(bearerToken));
        }
    }
}
