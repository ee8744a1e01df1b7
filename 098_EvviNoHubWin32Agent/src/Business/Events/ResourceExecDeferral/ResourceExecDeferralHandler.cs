/*
 * Decides whether a deployment operation or a targeted update should be held for an
 * install-deferral prompt, stores the user's answer, and starts a scheduled deploy queue task when
 * the answer is to install. Every public entry point first checks the same feature flag, then most
 * reach HandleExecDeferralCoreAsync, which skips any operation whose stored status already holds a
 * future schedule. Before raising the notification, the core overwrites that stored status with a
 * schedule one hour ahead, or thirty minutes ahead on the final grace deferral, so later calls
 * within that window are skipped. Status records are read and written through the communication
 * handler under the AppExecDeferralQueryStatus key, keyed by operation id.
 */
using VELVEREN.Win32.Utilities.AppDeferralManagement;
using VELVEREN.Win32.Utilities.EventTriggerHelpers;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Notification;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppExecDeferral;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.Business.Events.ResourceExecDeferral
{
    public class ResourceExecDeferralHandler : IResourceExecDeferralHandler
    {
        /// <summary>
        /// Task scheduler paths for the deploy queue task. The non-legacy path is tried first, and
        /// the legacy one is tried only when GetTask returns null for it.
        /// </summary>
        public const string LegacySfdDeployQueueTaskName = "\\EvteTo\\SfdAgent\\Software Distribution Queue Task";
        public const string SfdDeployQueueTaskName = "\\EvviNo\\SfdAgent\\Software Distribution Queue Task";

        private readonly IManageAppDeferralNotifications appDeferralNotificationManager;
        /// <summary>
        /// Looks up scheduled tasks by full path; it is used only to start the deploy queue task.
        /// </summary>
        private readonly ITaskService taskService;
        /// <summary>
        /// Backing store for both deployment operations (AppOperations) and deferral status records
        /// (AppExecDeferralQueryStatus).
        /// </summary>
        private readonly IHandleCommunication communicationHandler;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<ResourceExecDeferralHandler> logger;

        // Deadline or retry count exhausted?
        // Note: Kind is a part of the Serialized Datetime
        private static bool IsFinalGraceDeferral(DeploymentQueryExecDeferralParameters deferralParams)
        {
            // A missing or unparseable deadline becomes DateTime.MaxValue, so in that case only
            // the remaining-deferral count can make the deferral final.
            if (!DateTime.TryParse(deferralParams.DeferralDeadline, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var deadlineUtc))
            {
                deadlineUtc = DateTime.MaxValue;
            }

            // RoundtripKind keeps the Kind written in the string: a trailing Z gives Utc, an
            // offset gives Local, and no zone gives Unspecified, which ToUniversalTime treats as
            // local time.
            if (deadlineUtc.Kind != DateTimeKind.Utc)
            {
                deadlineUtc = deadlineUtc.ToUniversalTime();
            }

            // Example: 0 remaining deferrals with a deadline next week is final, and 3 remaining
            // with a deadline an hour ago is also final.
            return deferralParams.RemainingDeferrals <= 0 || DateTime.UtcNow > deadlineUtc;
        }

        public ResourceExecDeferralHandler(IManageAppDeferralNotifications appDeferralNotificationManager,
            ITaskService taskService,
            IHandleCommunication communicationHandler,
            IFeatureHelper featureHelper,
            ILogger<ResourceExecDeferralHandler> logger)
        {
            this.appDeferralNotificationManager = appDeferralNotificationManager;
            this.taskService = taskService;
            this.communicationHandler = communicationHandler;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Entry point for a deployment operation already in hand; it returns true only when a
        /// deferral notification was sent.
        /// </summary>
        public async Task<bool> HandleAppExecDeferralAsync(ApplicationData applicationData, DeploymentOperation deploymentOperation)
        {
            // The flag is checked before the null check, so with the flag off even null arguments
            // return false quietly.
            if (!await featureHelper.IsFeatureEnabledAsync("DeploymentQueryExecDeferralFlag").ConfigureAwait(false))
            {
                logger.LogDebug("HandleAppExecDeferralAsync: Exiting - Feature Disabled");
                return false;
            }

            logger.LogInformation("HandleAppExecDeferralAsync: {ApplicationData} - {DeploymentOperation}", applicationData, deploymentOperation);

            // Argument Null Check
            if (applicationData == null || deploymentOperation == null)
            {
                logger.LogWarning("HandleAppExecDeferralAsync: Exiting - Argument Null");
                return false;
            }

            // Entry State Check
            if (deploymentOperation.Status.Execution == DeploymentExecutionState.QueryExecDeferral
                && deploymentOperation.Status.LastStateCase == DeploymentStatus.LastStateOneofCase.Execution)
            {
                // Both the Execution value and LastStateCase must match. An operation whose latest
                // state change is in another state field is ignored even if Execution still reads
                // QueryExecDeferral.
                return await HandleExecDeferralCoreAsync(applicationData.Name, deploymentOperation.OperationId, deploymentOperation.QueryExecDeferralParams, nameof(HandleAppExecDeferralAsync)).ConfigureAwait(false);
            }

            logger.LogInformation("HandleAppExecDeferralAsync: Ignoring - Deployment Operation State");
            return false;
        }

        /// <summary>
        /// Overload for an application record alone. Only the Deferred stage qualifies, and the
        /// stage is checked before the feature flag. The operation is then fetched by
        /// RunningOperationId.
        /// </summary>
        public async Task<bool> HandleAppExecDeferralAsync(ApplicationData applicationData)
        {
            // Stage check 
            if (applicationData == null || applicationData.Stage != DeploymentStage.Deferred)
            {
                return false;
            }

            // Feature Enabled Check
            if (!await featureHelper.IsFeatureEnabledAsync("DeploymentQueryExecDeferralFlag").ConfigureAwait(false))
            {
                logger.LogDebug("HandleAppExecDeferralAsync: Exiting - Feature Disabled");
                return false;
            }

            var deploymentOperation = await communicationHandler.GetDataAsync<DeploymentOperation>("AppOperations", applicationData.RunningOperationId).ConfigureAwait(false);
            // If no operation is stored, null params reach the core, which returns false after its
            // scheduled-deferral check.
            return await HandleExecDeferralCoreAsync(applicationData.Name, applicationData.RunningOperationId, deploymentOperation?.QueryExecDeferralParams, nameof(HandleAppExecDeferralAsync)).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the user's answer to a deferral prompt as the operation's status record,
        /// overwriting the schedule written before the prompt.
        /// </summary>
        public async Task HandleExecDeferralNotificationResponse(string messageId, string nameMask, AppDeferralNotificationResponse notificationResponse)
        {
            // Feature Enabled Check
            if (!await featureHelper.IsFeatureEnabledAsync("DeploymentQueryExecDeferralFlag").ConfigureAwait(false))
            {
                logger.LogDebug("HandleAppExecDeferralNotificationResponse: Exiting - Feature Disabled");
                return;
            }

            // Assumes caller responsible for checking for presence of deferral params
            await SetDeferralNotificationResponseAsync(notificationResponse).ConfigureAwait(false);

            // Start the SFD deploy queue task on Install notification response
            if (notificationResponse.Response.ToQueryExecDeferralState() == QueryExecDeferralState.Install)
            {
                // An Install answer starts the deploy queue task at once. The legacy path is tried
                // only when the current task path is not found.
                if (!TryStartDeployQueueTask(SfdDeployQueueTaskName))
                {
                    TryStartDeployQueueTask(LegacySfdDeployQueueTaskName);
                }
            }
        }

        /// <summary>
        /// Update entry point. Unlike the application paths, any exception here is logged and
        /// reported as false.
        /// </summary>
        public async Task<bool> HandleUpdateExecDeferralAsync(TargetedSystemUpdateData updateData)
        {
            try
            {
                // Feature Enabled Check
                if (!await featureHelper.IsFeatureEnabledAsync("DeploymentQueryExecDeferralFlag").ConfigureAwait(false))
                {
                    logger.LogDebug("HandleUpdateExecDeferralAsync: Exiting - Feature Disabled");
                    return false;
                }

                logger.LogInformation("HandleUpdateExecDeferralAsync: {Uuid} {@DeferralParams}", updateData?.Uuid, updateData?.QueryExecDeferralParams);

                // Does Update contain deferral params?
                if (updateData?.QueryExecDeferralParams == null)
                {
                    logger.LogDebug("HandleUpdateExecDeferralAsync: Ignoring - No Deferral params present");
                    return false;
                }

                // ArticleId serves as the resource name shown in the notification, and Uuid serves
                // as the operation id that keys the status record.
                return await HandleExecDeferralCoreAsync(updateData.ArticleId, updateData.Uuid, updateData.QueryExecDeferralParams, nameof(HandleUpdateExecDeferralAsync)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "HandleUpdateExecDeferralAsync: Exception Occurred");
            }

            return false;
        }

        /// <summary>
        /// Returns true only when no future schedule is stored, params exist, and the notification
        /// manager reports Success. The context string only labels log entries.
        /// </summary>
        private async Task<bool> HandleExecDeferralCoreAsync(string resourceName, string operationId, DeploymentQueryExecDeferralParameters deferralParams, string context)
        {
            // Is there an existing only exec deferral in place?
            if (await IsOperationDeferralScheduled(operationId).ConfigureAwait(false))
            {
                logger.LogDebug("{Context}: Ignoring - Existing Scheduled Deferral", context);
                return false;
            }

            // A custom header and message are passed only when a header is present. A message
            // without a header falls back to the null pair and the default text.
            if (deferralParams != null)
            {
                // Notification Prompting
                var customNotification = string.IsNullOrEmpty(deferralParams.NotificationHeaderText)
                    ? (headerText: null, messageText: null)
                    : (headerText: deferralParams.NotificationHeaderText,
                       messageText: deferralParams.NotificationMessageText);

                // Note: Kind is a part of the Serialized Datetime
                if (!DateTime.TryParse(deferralParams.DeferralDeadline, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var deadlineUtc))
                {
                    // Deadline parsing mirrors IsFinalGraceDeferral: an unparseable deadline
                    // becomes MaxValue before being passed on in UTC.
                    deadlineUtc = DateTime.MaxValue;
                }

                // clear response state (operation id, install schedule) before prompting for notification else we may re-enter into notifier loop with old state
                await ClearNotificationResponseState(operationId, deferralParams).ConfigureAwait(false);

                // The status record is written before the prompt. If the prompt then fails, the
                // written schedule still stands, so repeat calls inside that window are skipped as
                // already scheduled.
                var status = await appDeferralNotificationManager.AlertAppDeferralNotificationAsync(resourceName, operationId, deferralParams.RemainingDeferrals, deadlineUtc.ToUniversalTime(), customNotification).ConfigureAwait(false);
                if (status == EvviNo.Hub.Win32Agent.Common.FuncResult.ResultErrorCode.Success)
                {
                    logger.LogInformation("{Context}: Sending Deferral Notification", context);
                    return true;
                }
                else
                {
                    logger.LogInformation("{Context}: Failed to Send Deferral Notification", context);
                    return false;
                }
            }

            return false;
        }

        // Existing Deferral Persisted?
        private async Task<bool> IsOperationDeferralScheduled(string operationId)
        {
            // A missing record or an unparseable ScheduleExec counts as not scheduled.
            var deferralStatus = await communicationHandler.GetDataAsync<DeploymentQueryExecDeferralStatus>("AppExecDeferralQueryStatus", operationId).ConfigureAwait(false);
            if (deferralStatus != null && DateTime.TryParse(deferralStatus.ScheduleExec, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var executionScheduleUtc))
            {
                if (executionScheduleUtc.Kind != DateTimeKind.Utc)
                {
                    executionScheduleUtc = executionScheduleUtc.ToUniversalTime();
                }
                // MinValue and MaxValue mean no schedule. Only a schedule strictly in the future
                // blocks a new prompt; for example, one written at 10:00 for 11:00 blocks calls
                // until 11:00.
                if (executionScheduleUtc != DateTime.MinValue && executionScheduleUtc != DateTime.MaxValue && DateTime.UtcNow < executionScheduleUtc)
                {
                    logger.LogDebug("IsOperationDeferralScheduled: Existing Scheduled Deferral - {DeferralStatus}", deferralStatus);
                    return true;
                }
            }

            return false;
        }

        private async Task ClearNotificationResponseState(string operationId, DeploymentQueryExecDeferralParameters deferralParams)
        {
            // The ScheduleExec written here is what IsOperationDeferralScheduled reads later. The
            // two offsets therefore set how long repeat calls for the same operation are ignored:
            // one hour normally, and thirty minutes once deferrals or the deadline are exhausted.
            if (!IsFinalGraceDeferral(deferralParams))
            {
                // Clear the existing notification response state
                // To Notify In 01:00:00 or timeout
                await SetDeferralNotificationResponseAsync(new AppDeferralNotificationResponse { OperationId = operationId, Response = AppDeferralNotificationResponseType.NotShown, InstallScheduleUtc = DateTime.UtcNow.AddHours(1) }).ConfigureAwait(false);
            }
            else
            {
                // Clear to Exec as DeferralParams indicate to State Exec only Deferrals
                // To Notify In 00:30:00 or timeout
                await SetDeferralNotificationResponseAsync(new AppDeferralNotificationResponse { OperationId = operationId, Response = AppDeferralNotificationResponseType.AskMeLater, InstallScheduleUtc = DateTime.UtcNow.AddMinutes(30) }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Maps a notification response onto a status record. Both timestamps use the round-trip O
        /// format, so the RoundtripKind parsing elsewhere recovers their Kind.
        /// </summary>
        private async Task SetDeferralNotificationResponseAsync(AppDeferralNotificationResponse notificationResponse)
        {
            // Update or Persist the Deferral State
            var queryDeferralResponse = new DeploymentQueryExecDeferralStatus();
            queryDeferralResponse.OperationId = notificationResponse.OperationId;
            queryDeferralResponse.ScheduleExec = notificationResponse.InstallScheduleUtc.ToString("O", CultureInfo.InvariantCulture);
            queryDeferralResponse.StateUpdated = DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture);
            queryDeferralResponse.State = notificationResponse.Response.ToQueryExecDeferralState();
            // Keyed by OperationId, the same key IsOperationDeferralScheduled and
            // ClearNotificationResponseState use.
            await communicationHandler.SetDataAsync("AppExecDeferralQueryStatus", queryDeferralResponse.OperationId, queryDeferralResponse).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false only when the task path is not found. Any result of Run is ignored, so a
        /// found task always yields true.
        /// </summary>
        private bool TryStartDeployQueueTask(string taskName)
        {
            var task = taskService.GetTask(taskName);
            if (task == null)
            {
                logger.LogError("TryStartDeployQueueTask: Failed to Get Task: {TaskName}", taskName);
                return false;
            }

            logger.LogInformation("TryStartDeployQueueTask: Running Task: {TaskName}", taskName);
            task.Run();
            return true;
        }
    }
}
