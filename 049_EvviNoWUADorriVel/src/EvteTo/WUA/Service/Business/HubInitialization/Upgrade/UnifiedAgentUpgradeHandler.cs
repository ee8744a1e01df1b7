/*
 * Runs a one-time application dependency sync when the agent raises the TimeZoneChanged event.
 * OnWin32AgentEventAsync starts PerformAppDependencySyncAsync without awaiting it. That method
 * reads the ApplicationDependencySyncStatus agent setting and runs the migration only when the
 * setting is missing or parses as false. After the migration it stores "True" under the same key,
 * so later events skip the work. A failure in the migration or in the save is logged and leaves
 * the flag unset, so the next matching event tries again.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Core.Business;
using Core.Provider;
using EvviNo.Hub.Win32Agent.Common;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.DorriVel.DSM;

namespace EvteTo.WUA.Service.Business.HubInitialization.Upgrade
{
    public class UnifiedAgentUpgradeHandler : Win32AgentEventSubscriberBase
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IAppDependencyMigration appDependencyMigration;
        private readonly ILogger<UnifiedAgentUpgradeHandler> logger;

        public UnifiedAgentUpgradeHandler(
            IAgentSettingBusiness agentSettingBusiness,
            IAppDependencyMigration appDependencyMigration,
            IWin32TaskScheduler taskScheduler,
            ILogger<UnifiedAgentUpgradeHandler> logger) : base(taskScheduler)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.appDependencyMigration = appDependencyMigration;
            this.logger = logger;
        }

        protected override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // Every other event returns at once, so only TimeZoneChanged leads to the sync.
            if (agentContext.Event != Win32AgentEvent.TimeZoneChanged)
            {
                return Task.CompletedTask;
            }

            // The sync is not awaited, so its duration never delays the event dispatch, and its
            // own catch handles migration and save errors.
            PerformAppDependencySyncAsync().Forget();

            return Task.CompletedTask;
        }

        private async Task PerformAppDependencySyncAsync()
        {
            var appDependencySyncStatus = await agentSettingBusiness.GetSettingsAsync(VELVEREN.Win32.Agent.Entity.AgentSettingKeys.ApplicationDependencySyncStatus).ConfigureAwait(false);

            // A missing setting counts as not yet synced, and a stored "True" in any letter case
            // skips the migration, since bool.Parse ignores case.
            if (appDependencySyncStatus == null || !bool.Parse(appDependencySyncStatus.Value))
            {
                try
                {
                    await appDependencyMigration.SyncAppDependenciesAsync().ConfigureAwait(false);

                    // The flag is saved only after the migration completes, so a thrown migration
                    // leaves the setting unchanged and the sync reruns on the next TimeZoneChanged
                    // event.
                    var appDependencySyncAgentSetting = CreateAgentSettingModelForSync();

                    await agentSettingBusiness.SaveAgentSettingAsync(appDependencySyncAgentSetting).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error occured while performing application dependency sync");
                }
            }
        }

        private Core.Model.AgentSettingModel CreateAgentSettingModelForSync()
        {
            return new Core.Model.AgentSettingModel
            {
                Key = VELVEREN.Win32.Agent.Entity.AgentSettingKeys.ApplicationDependencySyncStatus,
                Value = "True"
            };
        }
    }
}
