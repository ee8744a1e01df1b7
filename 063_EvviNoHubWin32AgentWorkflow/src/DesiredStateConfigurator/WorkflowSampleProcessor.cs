/*
 * Builds and sends workflow status reports for this device in two ways: a full sample of every
 * stored workflow status, or a selective report for the workflows that were asked for. Both paths
 * load WorkflowStatusModel records, stamp ReportedAt on the workflows and steps that still need
 * reporting, save that stamp through the status provider, and then map the models into reporting
 * models. Stamping must come before mapping, because the mapping copies ReportedAt into the
 * payload. The full path posts through the sample reporter and saves report history only on a
 * Created response. The selective path removes the workflows from the step-report scheduler and
 * hands them to the step status reporter.
 */
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Model;
using WorkflowStatusReportingModel = LanvaRen.UEM.WorkflowEngine.Models.WorkflowStatusReportingModel;
using WorkflowStepStatusReportingModel = LanvaRen.UEM.WorkflowEngine.Models.WorkflowStepStatusReportingModel;
using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.StepLogs;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using VELVEREN.Win32.Utilities.Samples;
    using Core.Business;
    using global::Storage.Common;

    public class WorkflowSampleProcessor : IWorkflowSampleProcessor, ISample
    {
        private readonly IWorkflowStatusProvider workflowStatusProvider;
        private readonly ILogger<WorkflowSampleProcessor> logger;
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly IWorkflowStatusReportHistoryProvider workflowStatusReportHistoryProvider;
        private readonly IWorkflowStatusReporter workflowStepStatusReporter;
        private readonly IWorkflowSampleReporter workflowSampleReporter;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IFeatureHelper featureHelper;

        public WorkflowSampleProcessor(
            IWorkflowSampleReporter workflowSampleReporter,
            IWorkflowStatusProvider workflowStatusProvider,
            IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler,
            IWorkflowStatusReportHistoryProvider workflowStatusReportHistoryProvider,
            IWorkflowStatusReporter workflowStepStatusReporter,
            IDeviceSettingsProvider deviceSettingsProvider,
            IFeatureHelper featureHelper,
            ILogger<WorkflowSampleProcessor> logger
        )
        {
            this.workflowSampleReporter = workflowSampleReporter;
            this.workflowStatusProvider = workflowStatusProvider;
            this.logger = logger;
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.workflowStatusReportHistoryProvider = workflowStatusReportHistoryProvider;
            this.workflowStepStatusReporter = workflowStepStatusReporter;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.featureHelper = featureHelper;
        }

        /// <summary>
        /// Returns false when both the WORKFLOW and DSM feature keys are off, or when any step
        /// throws, including a device id that Guid.Parse rejects. Returns true once the internal
        /// send finishes, even if there was nothing to report or the server did not answer Created.
        /// </summary>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // Both keys default to false, so a feature key that has no value counts as
                // disabled.
                var isWorkflowEnabled = featureHelper.GetFeatureKeyValue("WORKFLOW", false);
                var isDSMEnabled = featureHelper.GetFeatureKeyValue("DSM", false);

                if (!isWorkflowEnabled && !isDSMEnabled)
                {
                    logger.LogDebug("Workflow sample skipped: Workflow and DSM features are disabled.");
                    return false;
                }

                var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                Guid deviceUuid = Guid.Parse(deviceSettings.DeviceId);

                await SendSampleInternalAsync(deviceUuid).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send workflow sample.");
                return false;
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so callers never see a failure and nothing is
        /// reported for any of the requested workflows.
        /// </summary>
        public async Task SendSelectiveAsync(Guid deviceUuid,
            IEnumerable<WorkflowSelectiveStatusRequest> workflowSelectiveStatusRequests, IEnumerable<WorkflowStatusModel> workflowStatuses = null)
        {
            try
            {
                //Executed or stored immediately
                if (workflowStatuses == null)
                {
                    // Passing statuses lets a caller reuse models it already loaded and saves a
                    // second read from the provider.
                    workflowStatuses = await workflowStatusProvider.GetAllWorkflowStatusAsync().ConfigureAwait(false);
                }
                var workflowUuids = workflowSelectiveStatusRequests.Select(x => x.WorkflowUuid);
                // Only stored statuses whose uuid matches a request are kept. A requested uuid
                // with no stored status is silently dropped.
                var filterWorkflowStatuses = workflowStatuses.Where(x => workflowUuids.Contains(x.WorkflowUuid)).ToList();
                // Stamping mutates the filtered models in place, so the mapping below carries the
                // new ReportedAt values.
                await UpdateReportedAtAsync(filterWorkflowStatuses).ConfigureAwait(false);
                // Each workflow takes the Operation of the first request with the same uuid, so a
                // duplicate request with a different operation is ignored.
                var workflowStatusModels = filterWorkflowStatuses.Select(x => this.MapWorkflow(x, workflowSelectiveStatusRequests.First(y => y.WorkflowUuid == x.WorkflowUuid).Operation)).ToList();
                // Guid.Parse throws on a malformed stored uuid, which jumps to the catch before
                // the scheduler or reporter is called.
                List<Guid> workflowUuidsNeedToExecute = filterWorkflowStatuses.Select(wf => Guid.Parse(wf.WorkflowUuid)).ToList();
                //workflow is picked from queue for execution remove it from queue and then send the report immediately.
                workflowStepStatusReportingScheduler.RemoveWorkflowFromStepReport(deviceUuid, workflowUuidsNeedToExecute);
                // The scheduler removal comes first, so these workflows are not queued for a later
                // step report as well as this immediate one.
                await this.workflowStepStatusReporter.ReportWorkflowStepStatusAsync(deviceUuid, workflowStatusModels)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send status for workflow {WorkflowUuids} for device {DeviceUuid}, Operation: {Operations}",
                    workflowSelectiveStatusRequests.Select(x => x.WorkflowUuid),
                    deviceUuid,
                    workflowSelectiveStatusRequests.Select(x => x.Operation));
            }
        }

        /// <summary>
        /// Completed and Failed are the terminal workflow states. Any other status keeps a workflow
        /// in every report.
        /// </summary>
        private static bool IsCompletedStatus(string workflowStatus) => workflowStatus == WorkflowStatus.Completed.ToString() || workflowStatus == WorkflowStatus.Failed.ToString();

        /// <summary>
        /// For steps, Completed and Stopped are the terminal states.
        /// </summary>
        private static bool IsCompletedStepStatus(string workflowStepStatus) => workflowStepStatus == WorkflowStepStatus.Completed.ToString() || workflowStepStatus == WorkflowStepStatus.Stopped.ToString();

        /// <summary>
        /// A LastModifiedOn equal to DateTime.MinValue means never set and is replaced with the
        /// current UTC time. Set values are converted to UTC. A step still Executing is reported as
        /// WaitingForExecution, compared without regard to case. A step uuid that cannot be parsed
        /// becomes Guid.Empty and is not rejected.
        /// </summary>
        private WorkflowStatusReportingModel MapWorkflow(WorkflowStatusModel model, string operation = null)=> new()
        {
            WorkflowUuid = model.WorkflowUuid,
            WorkflowName = model.WorkflowName,
            Status = model.Status,
            Version = model.Version,
            LastModifiedOn = model.LastModifiedOn == DateTime.MinValue ? DateTime.UtcNow : model.LastModifiedOn.ToUniversalTime(),
            Operation = operation,
            WorkflowType = model.Type,
            ReportedAt = model.ReportedAt.ToUniversalTime(),
            Steps = model.Steps.Select(s => new WorkflowStepStatusReportingModel
            {
                StepUuid = ParseGuid(s.Uuid, s.StepName),
                StepName = s.StepName,
                Status = string.Equals(s.Status, WorkflowStepStatus.Executing.ToString(), StringComparison.OrdinalIgnoreCase) ? WorkflowStatus.WaitingForExecution.ToString() : s.Status,
                LastModifiedOn =
                    s.LastModifiedOn == DateTime.MinValue ? DateTime.UtcNow : s.LastModifiedOn.ToUniversalTime(),
                StatusInfo = s.StepStatusInfo?.GetStatusInfo(),
                NextStep = s.Next,
                ReportedAt = s.ReportedAt.ToUniversalTime()
            }).ToList()
        };

        private async Task SendSampleInternalAsync(Guid deviceUuid)
        {
            var workflowStatusesModel = await workflowStatusProvider.GetAllWorkflowStatusAsync().ConfigureAwait(false);
            // The stamp runs before the empty check. For an empty list it adds no uuids, so the
            // provider is not called.
            await UpdateReportedAtAsync(workflowStatusesModel).ConfigureAwait(false);
            var workflowStatuses = workflowStatusesModel.Select(x => MapWorkflow(x)).ToList();
            if (!workflowStatuses.Any())
            {
                logger.LogDebug("No workflows statuses to report for {DeviceUuid}", deviceUuid);
                return;
            }
            var send = await workflowSampleReporter.ReportWorkflowFullSampleAsync(deviceUuid, workflowStatuses).ConfigureAwait(false);
            // History is saved only on 201 Created. Any other code, including the final result
            // after the reporter's retries, leaves the history unchanged.
            if (send == HttpStatusCode.Created)
            {
                await workflowStatusReportHistoryProvider.SaveAsync(workflowStatuses.ToList()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// UpdateReportedAtAsync updates the workflow/step reported date.
        ///
        /// Note: The call to the UpdateReportedAtAsync method is deliberately awaited to ensure deterministic behavior in this scenario.
        /// By awaiting the task, we ensure that the reported date is updated before any other processing occurs.
        /// Failure to await it could lead to this method continuing to update the reported date without waiting for this method to complete.
        /// </summary>
        /// <param name="workflowStatuses"></param>
        /// <returns></returns>
        private async Task UpdateReportedAtAsync(List<WorkflowStatusModel> workflowStatuses)
        {
           List<string> workflowUuidsNeedToUpdateReportedAt = new List<string>();
           List<string> stepUuidsNeedToUpdateReportedAt = new List<string>();
           var reportedAt = DateTime.UtcNow; // This timestamp represents when the reported date was updated.
           //Find the workflows/steps that are not completed, were never reported, or were modified after the last report
           foreach (var workflow in workflowStatuses)
            {
                // A workflow is restamped if it is not terminal, was never reported, or changed
                // after its last report. For example, a Completed workflow reported at 10:00 and
                // modified at 10:05 gets the new stamp; if reported at 10:10 it keeps its stamp.
                if (!IsCompletedStatus(workflow.Status) || workflow.ReportedAt == DateTime.MinValue || workflow.ReportedAt < workflow.LastModifiedOn)
                {
                    workflow.ReportedAt = reportedAt;
                    workflowUuidsNeedToUpdateReportedAt.Add(workflow.WorkflowUuid);
                }

                foreach (var step in workflow.Steps)
                {
                    // A step keeps its stamp only when all three hold: it is terminal, it was
                    // reported before, and that report is no older than its last change.
                    if (IsCompletedStepStatus(step.Status) && step.ReportedAt != DateTime.MinValue && step.ReportedAt >= step.LastModifiedOn) continue;
                    step.ReportedAt = reportedAt;
                    stepUuidsNeedToUpdateReportedAt.Add(step.Uuid);
                }
            }

           // The provider is called only when at least one workflow or step changed. All of them
           // share the same reportedAt value.
           if (workflowUuidsNeedToUpdateReportedAt.Any() || stepUuidsNeedToUpdateReportedAt.Any())
           {
               await workflowStatusProvider.UpdateReportedAtAsync(workflowUuidsNeedToUpdateReportedAt, stepUuidsNeedToUpdateReportedAt, reportedAt).ConfigureAwait(false);
           }
        }

        /// <summary>
        /// Logs and returns Guid.Empty rather than throwing, so one bad step uuid does not stop the
        /// rest of the workflow from being mapped.
        /// </summary>
        private Guid ParseGuid(string guidString, string stepName)
        {
            if (Guid.TryParse(guidString, out var parsedGuid))
            {
                return parsedGuid;
            }
            logger.LogError("Invalid GUID encountered while processing workflow step, parameter:{Parameter}, stepName:{StepName}", guidString, stepName);
            return Guid.Empty;
        }
    }
}
