using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Custom query upgrade provider.
    /// </summary>
    public class CustomQueryUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly CustomQueryProvider sqlLiteCustomQueryProvider;
        private readonly Core.Provider.ICustomQueryProvider customQueryProvider;
        private readonly ILogger<CustomQueryUpgradeProvider> logger;
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomQueryUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteCustomQueryProvider">The sql lite custom query provider.</param>
        /// <param name="customQueryProvider">The custom query provider.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="helper">The helper.</param>
        public CustomQueryUpgradeProvider(CustomQueryProvider sqlLiteCustomQueryProvider, Core.Provider.ICustomQueryProvider customQueryProvider, ILogger<CustomQueryUpgradeProvider> logger, IHelper helper)
        {
            this.sqlLiteCustomQueryProvider = sqlLiteCustomQueryProvider;
            this.customQueryProvider = customQueryProvider;
            this.logger = logger;
            this.helper = helper;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var currentUserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            await CustomQueryUpgradeAsync(currentUserSid).ConfigureAwait(false);
            await DeviceSensorValuesUpgradeAsync(currentUserSid).ConfigureAwait(false);
        }

        /// <summary>
        /// Custom query upgrade asynchronous.
        /// </summary>
        /// <param name="currentUserSid">The current user sid.</param>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task CustomQueryUpgradeAsync(string currentUserSid)
        {
            var customQueries = sqlLiteCustomQueryProvider.GetAllQueries();
            if (customQueries != null && customQueries.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for CustomQuery : {count}", customQueries.Count);
                await customQueryProvider.AddDeviceSensorAsync(customQueries, currentUserSid).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No entries found for CustomQuery");
            }
        }

        /// <summary>
        /// Device sensor values upgrade asynchronous.
        /// </summary>
        /// <param name="currentUserSid">The current user sid.</param>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task DeviceSensorValuesUpgradeAsync(string currentUserSid)
        {
            var deviceSensorValues = sqlLiteCustomQueryProvider.GetAllDeviceSensorValues().ToList();
            if (deviceSensorValues.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for Device sensor value model : {count}", deviceSensorValues.Count);
                await customQueryProvider.SaveSensorValuesAsync(deviceSensorValues, currentUserSid);
            }
            else
            {
                logger.LogDebug("No entries found for Device sensor value model");
            }
        }
    }
}
