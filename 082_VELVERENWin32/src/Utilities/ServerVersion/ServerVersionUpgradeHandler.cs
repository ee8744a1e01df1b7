/*
 * Detects a newer server version; on an upgrade it records the version and starts a full refetch
 * of agent settings. A semaphore lets only one call at a time compare and store the version, so
 * two concurrent reports cannot both act on the same stored value. The first version ever seen is
 * only stored, with no refetch, and any failure is logged and swallowed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;
namespace VELVEREN.Win32.Utilities.ServerVersion
{
    /// <summary>
    /// ServerVersionUpgradeHandler
    /// </summary>
    public class ServerVersionUpgradeHandler : IServerVersionUpgradeHandler
    {
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<ServerVersionUpgradeHandler> logger;
        /// <summary>
        /// Single permit: calls to HandleServerVersionChangeAsync run one after another, and the
        /// finally block returns the permit on every path.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Constructor for DI
        /// </summary>
        /// <param name="agentSettingsHandler">Server Version Handler</param>
        /// <param name="helper"> Generic helper</param>
        /// <param name="agentSettingBusiness">Business to handle agent setting</param>
        /// <param name="logger">logger</param>
        public ServerVersionUpgradeHandler(
            IAgentSettingsHandler agentSettingsHandler,
            IHelper helper,
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<ServerVersionUpgradeHandler> logger)
        {
            Enforce.NotNull(agentSettingsHandler, nameof(agentSettingsHandler));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(logger, nameof(logger));

            this.agentSettingsHandler = agentSettingsHandler;
            this.helper = helper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Check if server is upgraded or not
        /// <see cref="IServerVersionUpgradeHandler.HandleServerVersionChangeAsync(string)"/>
        /// </summary>
        /// <param name="serverVersion">server version</param>
        /// <returns>Task</returns>
        public async Task HandleServerVersionChangeAsync(string serverVersion)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var serverVersionInDb = await agentSettingBusiness.GetSettingsAsync("ServerVersion").ConfigureAwait(false);

                // No stored version means a first run, so the version is saved as a baseline and
                // no settings fetch happens.
                if (serverVersionInDb == null || string.IsNullOrWhiteSpace(serverVersionInDb.Value))
                {
                    logger.LogInformation("Saving server version {version} in DB", serverVersion);
                    await this.helper.StoreServerVersionAsync(serverVersion).ConfigureAwait(false);
                    return;
                }

                // An equal or lower version leaves the stored value untouched.
                if (!IsServerUpgrade(serverVersion, serverVersionInDb.Value))
                    return;

                logger.LogInformation("Server Version Change Detected from {serverVersionInDb} to {serverVersion}, Fetching Agent Settings.", serverVersionInDb?.Value, serverVersion);
                // The new version is stored before the fetch starts. The fetch is not awaited, so
                // the semaphore is released while it may still be running, and the catch below
                // does not see its failures.
                await this.helper.StoreServerVersionAsync(serverVersion).ConfigureAwait(false);
                this.agentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync().Forget();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Handle server version upgrade");
                return;
            }
            finally
            {
                semaphore.Release();
            }
        }

        private static bool IsServerUpgrade(string serverVersion, string oldServerVersion)
        {
            // When both strings parse as System.Version, each component is compared as a number,
            // so "20.10" counts as newer than "20.9" even though it sorts lower as text.
            if (Version.TryParse(serverVersion, out var newVersion) && Version.TryParse(oldServerVersion, out var oldVersion))
                return newVersion > oldVersion;

            // upgrade or downgrade of server
            if (string.CompareOrdinal(serverVersion, oldServerVersion) < 0)
                return false;

            // Fallback for versions that do not parse: ordinal text order decides. A lower new
            // value is not an upgrade and any other different value is, so "b1" after a stored
            // "a1" returns true and equal strings return false.
            return string.CompareOrdinal(oldServerVersion, serverVersion) != 0;
        }
    }
}
