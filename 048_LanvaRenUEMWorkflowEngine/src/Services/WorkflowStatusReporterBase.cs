/*
 * Decides which workflow and step statuses are worth reporting by comparing a current snapshot
 * with a previous one, and leaves the actual sending to subclasses through
 * ReportWorkflowStepStatusAsync. CreateWorkflowStatusReport pairs each current workflow with its
 * previous entry by WorkflowUuid. It then asks IsWorkflowStatusDifferent and GetUpdatedSteps
 * whether anything changed. Both checks rest on IsTerminalState, which treats every status except
 * InProgress and NotEvaluated as terminal, and all status text is compared ignoring case.
 */
namespace LanvaRen.UEM.WorkflowEngine.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using LanvaRen.UEM.WorkflowEngine.Models;

    /// <summary>
    /// Workflow Status Reporter Base
    /// </summary>
    public abstract class WorkflowStatusReporterBase : IWorkflowStatusReporter
    {
        /// <summary>
        /// InProgress and NotEvaluated are the only non-terminal statuses; any other string,
        /// including an unrecognised one, counts as terminal.
        /// </summary>
        private const string InProgress = "InProgress";
        private const string NotEvaluated = "NotEvaluated";

        /// <inheritdoc></inheritdoc>
        public abstract Task ReportWorkflowStepStatusAsync(Guid deviceUuid, IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses);

        /// <summary>
        /// Create workflow status report.
        /// </summary>
        /// <param name="currentStatuses">List of current workflow statuses</param>
        /// <param name="previousStatuses">List of previous workflow statuses</param>
        /// <param name="shouldIncludeAllSteps">true to include all steps in the status reporting model, false to include only steps with status change</param>
        /// <returns>List of workflow statuses</returns>
        public IReadOnlyList<WorkflowStatusReportingModel> CreateWorkflowStatusReport(
            IReadOnlyList<WorkflowStatusReportingModel> currentStatuses,
            IReadOnlyList<WorkflowStatusReportingModel> previousStatuses,
            bool shouldIncludeAllSteps = true)
        {
            // Only changed workflows are added, so an empty currentStatuses or a snapshot with no
            // changes yields an empty list.
            var updatedWorkflowStatuses = new List<WorkflowStatusReportingModel>();

            foreach (var currentStatus in currentStatuses)
            {
                // The first previous entry with the same WorkflowUuid is used; a workflow absent
                // from previousStatuses gets null, which makes both checks below treat it as
                // entirely new.
                var previousStatus = previousStatuses.FirstOrDefault(wh => wh.WorkflowUuid == currentStatus.WorkflowUuid);
                var updatedSteps = GetUpdatedSteps(previousStatus, currentStatus);

                if (IsWorkflowStatusDifferent(previousStatus, currentStatus) || updatedSteps.Any())
                {
                    // With shouldIncludeAllSteps false only the changed steps are sent; otherwise
                    // the full step list goes out even when a single step changed.
                    var steps = shouldIncludeAllSteps ? currentStatus.Steps : updatedSteps.ToList();
                    updatedWorkflowStatuses.Add(new WorkflowStatusReportingModel
                    {
                        WorkflowUuid = currentStatus.WorkflowUuid,
                        WorkflowName = currentStatus.WorkflowName,
                        LastModifiedOn = currentStatus.LastModifiedOn,
                        Operation = currentStatus.Operation,
                        Status = currentStatus.Status,
                        Steps = steps,
                        Version = currentStatus.Version,
                        WorkflowType = currentStatus.WorkflowType,
                        ReportedAt = currentStatus.ReportedAt
                    });
                }
            }

            return updatedWorkflowStatuses;
        }

        private static bool IsWorkflowStatusDifferent(WorkflowStatusReportingModel previousStatus, WorkflowStatusReportingModel currentStatus)
        {
            // Returns true for a new workflow or for a move from a non-terminal to a terminal
            // status, e.g. InProgress to any other value. A move back to InProgress or
            // NotEvaluated, or between those two, gives false; between two terminal statuses it is
            // true only when the text differs.
            if (previousStatus != null && (IsTerminalState(previousStatus.Status) || !IsTerminalState(currentStatus.Status)))
            {
                return IsTerminalState(previousStatus.Status) && IsTerminalState(currentStatus.Status) && IsStatusMismatch(previousStatus.Status, currentStatus.Status);
            }

            return true;
        }

        private static IEnumerable<WorkflowStepStatusReportingModel> GetUpdatedSteps(WorkflowStatusReportingModel previousStatus, WorkflowStatusReportingModel currentStatus)
        {
            // With no previous entry every current step counts as updated.
            if (previousStatus == null)
            {
                return currentStatus.Steps;
            }

            var currentSteps = currentStatus.Steps;
            var previousSteps = previousStatus.Steps;

            // The query is deferred, so it is evaluated each time it is enumerated: once by Any
            // and again by ToList in CreateWorkflowStatusReport.
            var updatedSteps =
                currentSteps.Where(
                    currentStep =>
                    {
                        var previousStep = previousSteps.FirstOrDefault(s => s.StepName == currentStep.StepName);
                        // A step is updated when no previous step has its name, or when it is now
                        // terminal and either its status text or its StatusInfo code changed;
                        // changes while a step stays InProgress or NotEvaluated are not reported.
                        return previousStep == null || IsTerminalState(currentStep.Status) && (IsStatusMismatch(previousStep.Status, currentStep.Status)
                            || IsErrorCodeMismatch(previousStep.StatusInfo, currentStep.StatusInfo));
                    });

            return updatedSteps;
        }

        private static bool IsTerminalState(string status) => !status.Equals(InProgress, StringComparison.InvariantCultureIgnoreCase) && !status.Equals(NotEvaluated, StringComparison.InvariantCultureIgnoreCase);

        private static bool IsStatusMismatch(string previousStatus, string newStatus) => !previousStatus.Equals(newStatus, StringComparison.InvariantCultureIgnoreCase);

        private static bool IsErrorCodeMismatch(StatusInfo previousStatusInfo, StatusInfo newStatusInfo)
        {
            // A missing StatusInfo on either side never counts as an error-code change.
            if (previousStatusInfo is null || newStatusInfo is null)
            {
                return false;
            }
            return previousStatusInfo.Code != newStatusInfo.Code;
        }
    }
}
