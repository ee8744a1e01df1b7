/*
 * Runs the follow-up work after a device is reassigned, through an override of the base class's
 * agent-event hook. When the reassignment success event arrives with the context's Reassignment
 * flag set, it starts four jobs at once and waits for all of them. The jobs are a lookup-value
 * refresh followed by a DSM entitlement sync, a hub launch, the GDPR page step, and a baseline
 * reapply. Only the DSM sync guards itself against errors; a failure in any other job surfaces
 * from the combined await.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces;
using EvviNo.Hub.DeviceManagementResources.LookUpValue;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.Win32Agent.DSM.Entities;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR;

namespace EvviNo.WUA.DorriVel.PostDeviceReassignment
{
    public class PostDeviceReassignmentActions : Win32AgentEventSubscriberBase
    {
        private readonly IAutoLaunchHubHandler autoLaunchHubHandler;
        private readonly IBaselineSchedulerBusiness baseLineSchedulerBusiness;
        private readonly ILookUpValueHandler lookUpValueHandler;
        private readonly IFeatureHelper featureHelper;
        private readonly IEntitlementSynchronizer entitlementSynchronizer;
        private readonly IGDPRDataHandler gdprDataHandler;
        private readonly ILogger<PostDeviceReassignmentActions> logger;

        public PostDeviceReassignmentActions(IWin32TaskScheduler taskScheduler,
            IAutoLaunchHubHandler autoLaunchHubHandler, IBaselineSchedulerBusiness baseLineSchedulerBusiness,
            ILookUpValueHandler lookUpValueHandler, IFeatureHelper featureHelper, 
            IEntitlementSynchronizer entitlementSynchronizer, IGDPRDataHandler gdprDataHandler, 
            ILogger<PostDeviceReassignmentActions> logger) : base(taskScheduler)
        {
            this.autoLaunchHubHandler = autoLaunchHubHandler;
            this.baseLineSchedulerBusiness = baseLineSchedulerBusiness;
            this.lookUpValueHandler = lookUpValueHandler;
            this.featureHelper = featureHelper;
            this.entitlementSynchronizer = entitlementSynchronizer;
            this.gdprDataHandler = gdprDataHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Any other event, or this event without the Reassignment flag, returns at once without
        /// doing any work.
        /// </summary>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext.Event is Win32AgentEvent.EnrollmentStateSuccessReassignment
                && agentContext.Reassignment)
            {
                logger.LogInformation("Received Device Reassignment success, starting actions");
                // The four tasks run concurrently with no ordering between them; Task.WhenAll
                // waits for every one to finish before rethrowing a failure from any of them.
                await Task.WhenAll(
                        PerformDsmSyncAsync(),
                        autoLaunchHubHandler.LaunchHubAsync(agentContext.Reassignment),
                        gdprDataHandler.ShowGDPRPageAndUpdateinDBAsync(),
                        baseLineSchedulerBusiness.ReapplyBaselineAsync(true)
                        ).ConfigureAwait(false);
            }
        }

        private async Task PerformDsmSyncAsync()
        {
            // The sync starts only after the lookup-value update finishes; if the update throws,
            // the sync is skipped and the exception passes up through the combined wait.
            await lookUpValueHandler.UpdateLookUpValuesAsync().ConfigureAwait(false);
            await SyncDsmAsync().ConfigureAwait(false);
        }

        private async Task SyncDsmAsync()
        {
            try
            {
                logger.LogInformation("performing dsm sync after reassignment.");
                // The entitlement sync runs only when the DSM feature key is on; otherwise the
                // method just logs and returns.
                if (featureHelper.GetFeatureKeyValue("DSM"))
                {
                   await entitlementSynchronizer.SyncEntitlementAsync(new SyncOptions
                    {
                        SyncSource = SyncSource.Bulletin,
                        TriggeredByReassignment = true
                    }).ConfigureAwait(false);
                }
            }
            catch (System.Exception e)
            {
                // Errors from the feature check or the sync are logged and swallowed here, so this
                // branch does not fail the combined wait.
                logger.LogError(e,"Error while syncing device sensors after reassignment.");
            }
        }
    }

}
