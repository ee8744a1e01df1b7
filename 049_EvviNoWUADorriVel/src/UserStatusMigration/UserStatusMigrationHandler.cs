/*
 * Runs a one-time migration of user status for the current session's user. It continues only if
 * the helper reports a valid user session and returns a SID that is not blank. It then updates the
 * non-active user status for that SID, saves the "IsUserStatusMigrated" agent setting as "true",
 * and calls the callback with true. Any exception is logged and swallowed, and in that case, as
 * when there is no session or SID, the callback is not called.
 */
using System;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Provider;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.UserStatusMigration
{
    public class UserStatusMigrationHandler : IUserStatusMigrationHandler
    {
        private readonly IAgentSettingBusiness agentSettingsBusiness;
        private readonly IHelper helper;
        private readonly IUserMapProvider userMapProvider;
        private readonly ILogger<UserStatusMigrationHandler> logger;

        public UserStatusMigrationHandler(IHelper helper, IAgentSettingBusiness agentSettingsBusiness, IUserMapProvider userMapProvider, ILogger<UserStatusMigrationHandler> logger)
        {
            this.helper = helper;
            this.agentSettingsBusiness = agentSettingsBusiness;
            this.userMapProvider = userMapProvider;
            this.logger = logger;
        }

        /// <summary>
        /// This code only ever invokes the callback with true, and only after the migration flag
        /// has been saved.
        /// </summary>
        public delegate void UnSubscribeTimer(bool success);

        public async Task PerformMigrationAsync(UnSubscribeTimer removeSubscription)
        {
            try
            {
                if (await this.helper.IsValidUserSessionAsync().ConfigureAwait(false))
                {
                    string sid = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                    // A null, empty or whitespace SID skips the whole migration without logging
                    // anything, so the callback is not called.
                    if (!string.IsNullOrWhiteSpace(sid))
                    {
                        await this.userMapProvider.UpdateNonActiveUserStatusAsync(sid).ConfigureAwait(false);
                        AgentSettingModel agentSetting = new AgentSettingModel()
                        {
                            Key = "IsUserStatusMigrated",
                            Value = "true"
                        };
                        // The flag is saved only after the status update succeeds. If that update
                        // throws, the catch below skips both the save and the callback.
                        await this.agentSettingsBusiness.SaveAgentSettingAsync(agentSetting).ConfigureAwait(false);
                        removeSubscription(true);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to Update the non active user status.");
            }
        }
    }
}
