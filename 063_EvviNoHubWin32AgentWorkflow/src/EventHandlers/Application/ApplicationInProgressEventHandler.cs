/*
 * Turns an in-progress reason code for a batch of app schedules into a stored step status and
 * queued status reports. HandleAsync first looks the reason up in a static map. If the reason is
 * mapped and the batch is non-empty, it reads the device id from device settings and writes one
 * serialized status info for all the batch's step names through the workflow status provider. It
 * then asks the reporting scheduler to accumulate a report for each schedule's workflow. Unmapped
 * reasons and empty batches do nothing.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Common.Util;
using Core.Provider;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{
    /// <summary>
    /// Handles in progress events for ExecForQuery
    /// </summary>
    public class ApplicationInProgressEventHandler : IApplicationInProgressEventHandler
    {
        private readonly IWorkflowStatusProvider workflowStatusProvider;
        private readonly ILogger<ApplicationInProgressEventHandler> logger;
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        /// <summary>
        /// The keys decide which reason codes are acted on. ExecMsiAlreadyRun and ExecOtherError
        /// both map to the same no-change-or-MSI-failure code.
        /// </summary>
        private static readonly IReadOnlyDictionary<ExReasonCode, WorkflowStepStatusCode> ReasonToStatusCodeMap = new Dictionary<ExReasonCode, WorkflowStepStatusCode>
        {
            { ExReasonCode.ExecUemDeferred, WorkflowStepStatusCode.IN_PROGRESS_EXEC_FOR_QUERY },
            { ExReasonCode.ExecDeferred, WorkflowStepStatusCode.APP_INSTALLATION_PENDING_FOR_SERVICE_TO_UI_HANDOVER },
            { ExReasonCode.ExecMsiAlreadyRun, WorkflowStepStatusCode.APP_INSTALLATION_NO_CHANGE_OR_MSI_FAILURE },
            { ExReasonCode.ExecOtherError, WorkflowStepStatusCode.APP_INSTALLATION_NO_CHANGE_OR_MSI_FAILURE },
        };

        /// <summary>
        /// Constructor to initialize the Workflow helper business logic.
        /// </summary>
        /// <param name="workflowStatusProvider">workflow status provider</param>
        /// <param name="logger">Handles log writing</param>
        /// <param name="workflowStepStatusReportingScheduler">Workflow status reporter component.</param>
        /// <param name="deviceSettingsProvider">device settings provider.</param>
        public ApplicationInProgressEventHandler(
            IWorkflowStatusProvider workflowStatusProvider,
            ILogger<ApplicationInProgressEventHandler> logger,
            IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler,
            IDeviceSettingsProvider deviceSettingsProvider)
        {
            Enforce.NotNull(workflowStatusProvider, nameof(workflowStatusProvider));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(workflowStepStatusReportingScheduler, nameof(workflowStepStatusReportingScheduler));
            Enforce.NotNull(deviceSettingsProvider, nameof(deviceSettingsProvider));

            this.workflowStatusProvider = workflowStatusProvider;
            this.logger = logger;
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.deviceSettingsProvider = deviceSettingsProvider;
        }

        /// <inheritdoc/>
        public async Task HandleAsync(ExReasonCode exReasonCode, IEnumerable<BaseApplicationSchedule> baseApplicationSchedules)
        {
            // Any throws ArgumentNullException on a null sequence. The schedules are enumerated
            // several times below (the lazy selects, both joins, the provider call and the loop),
            // so the sequence should yield the same items on each pass.
            if (ReasonToStatusCodeMap.ContainsKey(exReasonCode) && baseApplicationSchedules.Any())
            {
                var stepNamesToUpdate = baseApplicationSchedules.Select(s => s.StepName);
                logger.LogDebug("Updating the in progress status to reason {exReasonCode} for steps: {stepNames}", exReasonCode, string.Join(",", stepNamesToUpdate));
                var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                // Guid.Parse throws if the device id is null or not a GUID, and that happens
                // before any status is written.
                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
                // One string is built and shared by every step. For example, ExecDeferred gives a
                // StatusInfo whose Code is the GetValue of
                // APP_INSTALLATION_PENDING_FOR_SERVICE_TO_UI_HANDOVER.
                var stepStatusInfo = JsonConvert.SerializeObject(new StatusInfo { Code = ReasonToStatusCodeMap[exReasonCode].GetValue() });                
                // Reports are queued only after this await completes, so a failure here leaves
                // nothing accumulated for the batch.
                await workflowStatusProvider.UpdateStepStatusInfoAsync(stepNamesToUpdate, stepStatusInfo).ConfigureAwait(false);
                var workflowUuids = baseApplicationSchedules.Select(s => s.WorkflowUuid);                
                // There is one call per schedule, so a workflow with several steps in the batch is
                // passed once for each of them.
                foreach (var workflowUuid in workflowUuids)
                {
                    workflowStepStatusReportingScheduler.AccumulateWorkFlowStepReported(deviceUuid, workflowUuid);
                }

                logger.LogDebug("Successfully queued workflow status after updating in progress steps for workflows {workflowUuids}", string.Join(",", workflowUuids));
            }
        }
    }
}
