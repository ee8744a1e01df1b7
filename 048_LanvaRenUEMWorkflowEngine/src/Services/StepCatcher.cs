/*
 * Decides whether failures among a parallel step's branches are handled by one of that step's
 * catch rules, and if so builds a caught failure result that sends execution to the catch's next
 * step. The synchronous entry point works on branch step records the caller has already loaded.
 * The asynchronous one first gathers branch statuses, either from the in-memory branch tasks or
 * from the status repository. Both return an in-progress result while any branch is still running.
 * They return null when there are no catches, no branch failed, or no catch matched. Both pick the
 * catch through GetParallelCatch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    /// <inheritdoc cref="IStepCatcher"/>
    public class StepCatcher : IStepCatcher
    {
        private readonly IWorkflowStatusRepository workflowStatusRepository;

        /// <summary>
        /// Filled once per distinct failing error code and appended with no separator, so several
        /// entries run together in ExecutionLogs.
        /// </summary>
        private const string FailureReasonFormat = "StepIdentifier: {0}, Reason: {1}";

        public StepCatcher(IWorkflowStatusRepository workflowStatusRepository)
        {
            this.workflowStatusRepository = workflowStatusRepository;
        }

        /// <inheritdoc />
        public WorkflowStepExecutionResult GetParallelCatchExecutionResult(
            IReadOnlyList<DeviceWorkflowStep> branchSteps,
            WorkflowStep parallelStep,
            JToken stepOutput)
        {
            // Without catch rules nothing can redirect the failure, so null is returned before any
            // branch is inspected.
            if (parallelStep?.Catches == null || parallelStep.Catches.Count == 0)
            {
                return null;
            }

            if (branchSteps == null || branchSteps.Count == 0)
            {
                return null;
            }

            // One running branch defers the decision, even when other branches have already
            // failed.
            if (branchSteps.Any(s => s.Status == WorkflowStepStatus.InProgress))
            {
                return WorkflowStepExecutionResult.InProgress();
            }

            if (branchSteps.Any(s => s.Status == WorkflowStepStatus.Failed))
            {
                var stepsFailureCodes = new StringBuilder();
                // Holds each distinct error code once, and only the first failed branch with a
                // given code adds a log entry. For example, failed A(X), B(X) and C(Y) give the
                // set {X, Y} and entries for A and C. Failed branches with a null error code add
                // neither a code nor a log entry.
                var branchErrors = new HashSet<string>();
                foreach (var branchStep in branchSteps)
                {
                    if (branchStep.Status == WorkflowStepStatus.Failed && branchStep.ExecutionErrorCode != null &&
                    !branchErrors.Contains(branchStep.ExecutionErrorCode.Value))
                    {
                        branchErrors.Add(branchStep.ExecutionErrorCode.Value);
                        stepsFailureCodes.AppendFormat(FailureReasonFormat, branchStep.StepUuid, branchStep.StepExecutionInfo?.ExecutionLogs);
                    }
                }

                // A null result here, meaning no catch matched, falls through to the final null
                // return.
                var catch_ = GetParallelCatch(parallelStep.Catches, branchErrors);

                if (catch_ != null)
                {
                    var result = WorkflowStepExecutionResult.Failed(
                        new StepExecutionInfo()
                        {
                            StatusInfo = new StatusInfo()
                            {
                                Code = WorkflowStepStatusCode.PARALLEL_STEP_FAILED_AT_RUNTIME.GetValue()
                            },
                            ExecutionLogs = stepsFailureCodes.ToString()
                        },
                        ExecutionErrorCode.BranchFailed,
                        stepOutput);
                    // Marks this failure as handled by a catch rather than left for the caller to
                    // treat as an uncaught failure.
                    result.IsErrorCaught = true;
                    // Guid.Parse throws if the catch's Next is null or not a valid GUID string.
                    result.NextStepToExecute = System.Guid.Parse(catch_.Next);
                    return result;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public async Task<WorkflowStepExecutionResult> GetParallelCatchExecutionResultAsync(
            IReadOnlyList<System.Guid> brancheUuids,
            IReadOnlyList<(Task<WorkflowStepExecutionResult> ExecutionResult, WorkflowStep Step)> branchStepResults,
            System.Guid contextIdentifier,
            WorkflowStep parallelStep,
            JToken stepOutput)
        {
            if (parallelStep?.Catches == null || parallelStep.Catches.Count == 0)
            {
                return null;
            }

            // An empty or null branch uuid list yields no statuses, so neither check below matches
            // and null is returned.
            var allBranchStatuses = await GetAllBranchStatusesAsync(brancheUuids, branchStepResults, contextIdentifier);

            if (allBranchStatuses.Any(s => s.Status == WorkflowStepStatus.InProgress))
            {
                return WorkflowStepExecutionResult.InProgress();
            }

            if (allBranchStatuses.Any(s => s.Status == WorkflowStepStatus.Failed))
            {
                var stepsFailureCodes = new StringBuilder();
                var branchErrors = new HashSet<string>();
                foreach (var status in allBranchStatuses)
                {
                    if (status.Status == WorkflowStepStatus.Failed && status.ErrorCode != null &&
                    !branchErrors.Contains(status.ErrorCode.Value))
                    {
                        branchErrors.Add(status.ErrorCode.Value);
                        stepsFailureCodes.AppendFormat(FailureReasonFormat, status.StepUuid, status.ExecutionLogs);
                    }
                }

                var catch_ = GetParallelCatch(parallelStep.Catches, branchErrors);

                if (catch_ != null)
                {
                    var result = WorkflowStepExecutionResult.Failed(
                        new StepExecutionInfo()
                        {
                            StatusInfo = new StatusInfo()
                            {
                                Code = WorkflowStepStatusCode.PARALLEL_STEP_FAILED_AT_RUNTIME.GetValue()
                            },
                            ExecutionLogs = stepsFailureCodes.ToString()
                        },
                        ExecutionErrorCode.BranchFailed,
                        stepOutput);
                    result.IsErrorCaught = true;
                    result.NextStepToExecute = System.Guid.Parse(catch_.Next);
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns one tuple per branch holding its uuid, status, error code and execution logs,
        /// whichever source they come from.
        /// </summary>
        private async Task<IReadOnlyList<(System.Guid StepUuid, WorkflowStepStatus Status, ExecutionErrorCode ErrorCode, string ExecutionLogs)>> GetAllBranchStatusesAsync(
            IReadOnlyList<System.Guid> brancheUuids,
            IReadOnlyList<(Task<WorkflowStepExecutionResult> Task, WorkflowStep Step)> branchStepResults,
            System.Guid contextIdentifier)
        {
            var allBranchStatuses = new List<(System.Guid StepUuid, WorkflowStepStatus Status, ExecutionErrorCode ErrorCode, string ExecutionLogs)>();

            if (brancheUuids == null || brancheUuids.Count == 0)
            {
                return allBranchStatuses;
            }

            // The in-memory results are used only when their count equals the number of branch
            // uuids. Only the counts are compared, not the uuids themselves. Any mismatch, or a
            // null list, reads every branch from the repository instead.
            if (branchStepResults != null && branchStepResults.Count == brancheUuids.Count)
            {
                foreach (var step in branchStepResults)
                {
                    // Task.Result blocks until the task finishes and rethrows its failure wrapped
                    // in an AggregateException.
                    allBranchStatuses.Add((step.Step.StepUuid, step.Task.Result.Status, step.Task.Result.StepExecutionErrorCode, step.Task.Result.StepExecutionInfo?.ExecutionLogs));
                }
            }
            else
            {
                var dbStatuses = await this.workflowStatusRepository.GetWorkflowStepsStatusesAsync(brancheUuids, contextIdentifier);
                // A null repository result is treated as no rows, giving an empty status list.
                foreach (var status in dbStatuses ?? new List<DeviceWorkflowStep>())
                {
                    allBranchStatuses.Add((status.StepUuid, status.Status, status.ExecutionErrorCode, status.StepExecutionInfo?.ExecutionLogs));
                }
            }

            return allBranchStatuses;
        }

        /// <summary>
        /// First looks for the earliest catch whose ErrorEquals contains every collected code,
        /// otherwise the earliest catch listing the All code. For errors {X, Y} and catches [{X},
        /// {X, Y, Z}, {All}], the second wins. For {X, W}, the third wins. With no codes collected,
        /// only an All catch can match.
        /// </summary>
        private Catch GetParallelCatch(List<Catch> parallelCatches,  HashSet<string> branchErrors)
        {
            Catch catch_ = null;
            if (branchErrors.Count > 0)
            {
                catch_ = parallelCatches.FirstOrDefault(c => branchErrors.All(e => c.ErrorEquals.Contains(e)));
            }

            if (catch_ == null)
            {
                catch_ = parallelCatches.FirstOrDefault(c => c.ErrorEquals.Contains(ExecutionErrorCode.All.Value));
            }

            return catch_;
        }
    }
}
