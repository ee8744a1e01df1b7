/*
 * Reports workflow step statuses for a device as a selective sample. It shortens step reasons and
 * loads previously reported statuses for the same workflows. The base class builder then makes the
 * report from the current and previous data. The report is stamped with one UTC time, that time is
 * stored through the status provider, and the sample is sent. History is saved only when the
 * server answers Created.
 */
using LanvaRen.UEM.WorkflowEngine.Models;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Linq;
using System.Collections.Generic;
using LanvaRen.UEM.WorkflowEngine.Services;
using LanvaRen.UEM.WorkflowEngine.Entity;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Common.Util;
using Core.Provider;
using System.Net;
using System;
using LanvaRen.UEM.WorkflowEngine;
using Core.Business;
using VELVEREN.Win32.Utilities.Extensions;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public class WorkflowSelectiveStepSampleProcessor : WorkflowStatusReporterBase
    {
        private readonly IWorkflowSampleReporter workflowSampleReporter;
        private readonly IWorkflowStatusReportHistoryProvider workflowStatusReportHistoryProvider;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IWorkflowStatusProvider workflowStatusProvider;

        public WorkflowSelectiveStepSampleProcessor(
        IWorkflowSampleReporter workflowSampleReporter,
        IWorkflowStatusReportHistoryProvider workflowStatusReportHistoryProvider,
        IAgentSettingsProvider agentSettingsProvider,
        IWorkflowStatusProvider workflowStatusProvider)
        {
            // Each dependency is checked before it is assigned, so a missing one fails at
            // construction rather than on the first report.
            Enforce.NotNull(workflowSampleReporter, nameof(workflowSampleReporter));
            Enforce.NotNull(workflowStatusReportHistoryProvider, nameof(workflowStatusReportHistoryProvider));
            Enforce.NotNull(agentSettingsProvider, nameof(agentSettingsProvider));
            Enforce.NotNull(workflowStatusProvider, nameof(workflowStatusProvider));
            this.workflowSampleReporter = workflowSampleReporter;
            this.workflowStatusReportHistoryProvider = workflowStatusReportHistoryProvider;
            this.agentSettingsProvider = agentSettingsProvider;
            this.workflowStatusProvider = workflowStatusProvider;
        }

        public override async Task ReportWorkflowStepStatusAsync(Guid deviceUuid, IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses)
        {
            // Guid.Parse throws on any WorkflowUuid that is not a valid GUID, before anything is
            // loaded or sent.
            List<Guid> workflowUuids = workflowStatuses.Select(w => Guid.Parse(w.WorkflowUuid)).ToList();
            
            // Reasons are shortened in place on the passed models, so the same objects, which are
            // later saved to history, carry the shortened reasons.
            IReadOnlyList<WorkflowStatusReportingModel> currentWorkflowStatuses = TruncateReasonField(workflowStatuses);

            IList<WorkflowStatusReportingModel> previousWorkflowStatuses = await workflowStatusReportHistoryProvider.LoadAsync(workflowUuids).ConfigureAwait(false);

            // The flag is negated. When the server enables the smaller-interval selective flag,
            // false is passed to the report builder; when that flag is off, true is passed.
            bool isFullSampleFFEnabled = !(await agentSettingsProvider.IsServerFeatureEnabledAsync(
                                                "SendSelectiveStepSampleForWorkflowsInSmallerIntervalsFeatureFlag").
                                        ConfigureAwait(false));

            IReadOnlyList<WorkflowStatusReportingModel> workflowStatusToBeReported = CreateWorkflowStatusReport(
                                                                                        currentWorkflowStatuses, 
                                                                                        previousWorkflowStatuses.ToList(), 
                                                                                        isFullSampleFFEnabled);

            // One timestamp is taken so that the report, its steps and the stored reported-at
            // values all carry the same time.
            DateTime utcDateNow = DateTime.UtcNow;

            foreach (var item in workflowStatusToBeReported) 
            { 
                item.ReportedAt = utcDateNow;
                item.Steps.ForEach(s => s.ReportedAt = utcDateNow);
            }

            // Reported-at times are stored before sending, so they are recorded even when the send
            // does not return Created.
            await this.workflowStatusProvider.UpdateReportedAtAsync(
                                    workflowStatusToBeReported.Select(s => s.WorkflowUuid),
                                    workflowStatusToBeReported.SelectMany(s => s.Steps).Select(s => s.StepUuid.ToString()),
                                    utcDateNow)
                                .ConfigureAwait(false);

            // Only Created counts as success; any other code, OK included, skips saving history.
            if ( await workflowSampleReporter.ReportWorkflowSelectiveSampleAsync(deviceUuid, workflowStatusToBeReported).ConfigureAwait(false) == HttpStatusCode.Created)
            {
                // This saves the whole input collection, not just the items that were reported.
                await workflowStatusReportHistoryProvider.SaveAsync(workflowStatuses.ToList()).ConfigureAwait(false);
            }
            
        }

        /// <summary>
        /// Null models are skipped, but each non-null model must have non-null Steps, because Steps
        /// is enumerated without a check. A null Reason stays null through the null-conditional
        /// call.
        /// </summary>
        private IReadOnlyList<WorkflowStatusReportingModel> TruncateReasonField(IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses)
        {
            foreach (var reportingModel in workflowStatuses)
            {
                if (reportingModel == null)
                {
                    continue;
                }

                foreach (var stepReportingModel in reportingModel.Steps)
                {
                    stepReportingModel.Reason = stepReportingModel.Reason?.TrucateDataWithPadding(200, "...");
                }
            }

            // Returns a new list over the same objects, now changed, and keeps any null entries.
            return workflowStatuses.ToList();
        }

    }
}
