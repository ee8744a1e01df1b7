using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Model;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Device action queue upgrade provider.
    /// </summary>
    public class DeviceActionQueueUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly DeviceActionQueueProvider sqlLiteDeviceActionQueueProvider;
        private readonly IDeviceCommandQueueProvider deviceActionQueueProvider;
        private readonly ILogger<DeviceActionQueueUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionQueueUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteDeviceActionQueueProvider">The SQL lite device action queue provider.</param>
        /// <param name="deviceActionQueueProvider">The device action queue provider.</param>
        /// <param name="logger">The logger.</param>
        public DeviceActionQueueUpgradeProvider(DeviceActionQueueProvider sqlLiteDeviceActionQueueProvider, IDeviceCommandQueueProvider deviceActionQueueProvider, ILogger<DeviceActionQueueUpgradeProvider> logger)
        {
            this.sqlLiteDeviceActionQueueProvider = sqlLiteDeviceActionQueueProvider;
            this.deviceActionQueueProvider = deviceActionQueueProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>
        /// Returns a <c>Task</c>.
        /// </returns>
        public async Task UpgradeAsync()
        {
            var commandsInQueue = sqlLiteDeviceActionQueueProvider.GetAllCommandsInQueue();
            if (commandsInQueue != null && commandsInQueue.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for DeviceActionQueue : {count}", commandsInQueue.Count);
                await deviceActionQueueProvider.AddCommandToQueueAsync(commandsInQueue);
            }
            else
            {
                logger.LogDebug("No entries found for DeviceActionQueue");
            }
        }
    }
}
