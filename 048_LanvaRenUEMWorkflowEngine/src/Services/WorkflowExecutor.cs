/*
 * Runs a workflow for one context by repeatedly taking the single step the status repository
 * reports as in progress, processing it with a step processor chosen by the step's type, and
 * passing the outcome to the execution result processor. After each step, the step result decides
 * whether the loop goes on, stops as in progress, or ends as completed, failed or blocked. When no
 * step was in progress at the start, the stored step statuses decide the result instead.
 * Concurrent callers are serialized by per-step semaphores held in a process-wide dictionary keyed
 * by context and step, covering all steps when workflowRefactorEnabled is set and only parallel
 * steps otherwise. The semaphores are removed once the workflow leaves the in-progress state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.CorrelationManager.Correlator;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    /// <summary>
    /// Represents a workflow executor that is responsible for orchestrating the execution of a workflow.
    /// </summary>
    public class WorkflowExecutor : IWorkflowExecutor
    {
        /// <summary>
        /// Shared by every executor instance in the process. Each entry is a semaphore with one
        /// slot, so at most one caller at a time runs a given step for a given context. Entries are
        /// added in LockStepIfRequiredAsync and removed in RemoveStepLocks.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> StepLocks = new();
        /// <summary>
        /// The context identifier comes first, then the step id, joined by a colon; context X and
        /// step Y give the key "X:Y", and both lock methods build keys this way.
        /// </summary>
        private const string LockKeyFormat = "{0}:{1}";
        private readonly IServiceFactory stepProcessorFactory;
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        private readonly IExecutionResultProcessor executionResultProcessor;
        private readonly ILogger<WorkflowExecutor> logger;
        private readonly ICorrelatorProvider correlatorProvider;
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowExecutor"/> class.
        /// </summary>
        /// <param name="stepProcessorFactory">The step processor.</param>
        /// <param name="workflowStatusRepository">The workflow status repository.</param>
        /// <param name="executionResultProcessor">The execution result processor.</param>
        /// <param name="correlatorProvider">The correlator provider.</param>
        /// <param name="logger">The logger.</param>
        public WorkflowExecutor(
            IServiceFactory stepProcessorFactory,
            IWorkflowStatusRepository workflowStatusRepository,
            IExecutionResultProcessor executionResultProcessor,
            ICorrelatorProvider correlatorProvider,
            ILogger<WorkflowExecutor> logger)
        {
            this.stepProcessorFactory = stepProcessorFactory;
            this.workflowStatusRepository = workflowStatusRepository;
            this.executionResultProcessor = executionResultProcessor;
            this.correlatorProvider = correlatorProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<WorkflowExecutionResult> ExecuteAsync(Workflow workflow, Guid contextIdentifier, bool workflowRefactorEnabled, string scope = null)
        {
            this.logger.LogInformation("Executing workflow:{WorkflowUuid} contextIdentifier:{ContextIdentifier} scope:{Scope}", workflow.WorkflowUuid, contextIdentifier, scope);
            // Stays null only if the loop body never runs, because every iteration that finishes
            // assigns it. The fallback after the loop therefore applies only when no step was in
            // progress on entry.
            WorkflowExecutionResult finalWorkflowStatus = null;
            var stepToExecute = await this.GetNextStepToExecuteAsync(workflow, contextIdentifier, scope, workflowRefactorEnabled);

            // Step is null when GetNextStepToExecuteAsync finds no in-progress step, since
            // SingleOrDefault then returns the default tuple.
            while (stepToExecute.Step != null)
            {
                SemaphoreSlim stepLock = null;
                try
                {
                    // Null when no lock applies; the finally block releases only a non-null lock,
                    // so a held lock is freed on every exit, including breaks and exceptions.
                    stepLock = await this.LockStepIfRequiredAsync(stepToExecute, contextIdentifier, workflowRefactorEnabled);
                    // The status is read again after the lock is held, because a concurrent caller
                    // may have finished this step while this one waited. The throw below is
                    // outside the inner try, so no failed result is recorded for the step, but the
                    // finally still frees the lock.
                    var stepStatus = await this.workflowStatusRepository.GetWorkflowStepStatusAsync(stepToExecute.Step.StepUuid, contextIdentifier);
                    if (stepStatus != null && (stepStatus.Status == WorkflowStepStatus.Completed ||
                        stepStatus.Status == WorkflowStepStatus.Failed ||
                        stepStatus.Status == WorkflowStepStatus.Blocked ||
                        stepStatus.Status == WorkflowStepStatus.CompletedWithException))
                    {
                        throw new InvalidOperationException($"Step '{stepToExecute.Step.StepUuid}' in workflow {stepToExecute.Step.WorkflowUuid} is already processed by another thread");
                    }

                    // Carries the step's timeout and the current correlation id; the join that
                    // produced the pair supplies a device step whenever Step is set.
                    var stepContext = new StepExecutionContext(workflow.WorkflowUuid, contextIdentifier, stepToExecute.Step.StepUuid, stepToExecute.Step.StepName, stepToExecute.DeviceStep?.Input, correlatorProvider.Correlator.CorrelationId, stepToExecute.Step.TimeoutSeconds);

                    WorkflowStepExecutionResult executionResult;
                    try
                    {
                        this.logger.LogDebug("Executing step in workflow:{WorkflowUuid} stepId:{StepId} ", workflow.WorkflowUuid, stepToExecute.DeviceStep.StepUuid);
                        // The name of the step's Type enum value is the key used to resolve the
                        // processor from the factory.
                        executionResult = await this.stepProcessorFactory.GetInstance<IStepProcessor>(stepToExecute.Step.Type.ToString()).ProcessAsync(stepToExecute.Step, stepContext, workflow, workflowRefactorEnabled);

                        this.logger.LogDebug("Processed step in workflow:{WorkflowUuid} stepId:{StepId} status:{Status}", workflow.WorkflowUuid, stepToExecute.DeviceStep.StepUuid, executionResult.Status);
                    }
                    catch (Exception exception)
                    {
                        // A processor failure is recorded as a runtime failure, with the exception
                        // message as the execution log, and sent through the same result processor
                        // as normal results; it is then rethrown so ExecuteAsync fails.
                        this.logger.LogError(exception, "Error executing the step:{@Step} workflow:{WorkflowUuid}", stepToExecute, stepToExecute.Step.WorkflowUuid);
                        var stepExecutionInfo = new StepExecutionInfo
                        {
                            StatusInfo = new StatusInfo
                            {
                                Code = WorkflowStepStatusCode.STEP_FAILED_AT_RUNTIME.GetValue()
                            },
                            ExecutionLogs = exception.Message
                        };
                        await this.executionResultProcessor.ProcessExecutionResultAsync(WorkflowStepExecutionResult.Failed(stepExecutionInfo, ExecutionErrorCode.Runtime, stepContext.Data), stepContext, workflow);
                        throw;
                    }

                    if (executionResult.Status == WorkflowStepStatus.InProgress)
                    {
                        // workflow can have only one step in progress state, but it might have multiple steps in not started state
                        finalWorkflowStatus = WorkflowExecutionResult.InProgress();
                        // Breaking here skips ProcessExecutionResultAsync and status
                        // determination, so this method does not hand the in-progress result to
                        // the result processor.
                        break;
                    }

                    // Runs before DetermineWorkflowStatusAsync, which for an end step reads all
                    // step statuses back from the repository.
                    await executionResultProcessor.ProcessExecutionResultAsync(executionResult, stepContext, workflow);

                    // determine workflow status
                    finalWorkflowStatus = await this.DetermineWorkflowStatusAsync(executionResult, workflow.WorkflowUuid, contextIdentifier, scope);
                    // InProgress here means the step succeeded without ending the workflow, or
                    // failed with a caught error; the loop then looks for the next in-progress
                    // step.
                    if (finalWorkflowStatus.Status != WorkflowStatus.InProgress)
                    {
                        // Final workflow status is determined
                        break;
                    }
                }
                finally
                {
                    if (stepLock != null)
                    {
                        stepLock.Release();
                        this.logger.LogDebug("Released lock for step {Stepname} workflow:{WorkflowUuid}", stepToExecute.Step.StepName, stepToExecute.Step.WorkflowUuid);
                    }
                }

                this.logger.LogInformation("Finding the next step in workflow:{WorkflowUuid}", workflow.WorkflowUuid);
                // find the next step to execute
                stepToExecute = await this.GetNextStepToExecuteAsync(workflow, contextIdentifier, scope, workflowRefactorEnabled);
            }

            // Null only when no step ran, in which case the stored statuses decide the result.
            finalWorkflowStatus ??= await DetermineFinalWorkflowStateAsync(workflow, contextIdentifier, scope);

            // Locks stay in place while the workflow is still in progress, so later calls for the
            // same context keep using the same semaphores.
            this.RemoveStepLocks(finalWorkflowStatus, workflow, contextIdentifier, workflowRefactorEnabled);
            return finalWorkflowStatus;
        }

        /// <summary>
        /// Once the result is final, drops this context's semaphores using the same rule as
        /// LockStepIfRequiredAsync: all steps under the refactor flag, only Parallel steps
        /// otherwise. Removed semaphores are not disposed, and a later lock request for the same
        /// key creates a new one.
        /// </summary>
        private void RemoveStepLocks(WorkflowExecutionResult workflowStatus, Workflow workflow, Guid contextIdentifier, bool workflowRefactorEnabled)
        {
            if (workflowStatus.Status != WorkflowStatus.InProgress)
            {
                SemaphoreSlim stepLock;
                if (workflowRefactorEnabled)
                {
                    var stepKeys = workflow.Steps.Select(s => string.Format(LockKeyFormat, contextIdentifier, s.StepUuid))
                        .ToList();

                    foreach (var key in stepKeys)
                    {
                        StepLocks.TryRemove(key, out stepLock);
                    }
                }
                else
                {
                    // Legacy mode only ever locks Parallel steps, so only their keys can exist in
                    // the dictionary.
                    var stepKeys = workflow.Steps.Where(s => s.Type == StateType.Parallel)
                        .Select(s => string.Format(LockKeyFormat, contextIdentifier, s.StepUuid))
                        .ToList();

                    foreach (var key in stepKeys)
                    {
                        StepLocks.TryRemove(key, out stepLock);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the step's semaphore and returns it held, or returns null when no lock
        /// applies. The wait has no timeout or cancellation token, so a caller waits until the
        /// holder releases.
        /// </summary>
        private async Task<SemaphoreSlim> LockStepIfRequiredAsync((WorkflowStep Step, DeviceWorkflowStep DeviceStep) stepToExecute, Guid contextIdentifier, bool workflowRefactorEnabled)
        {
            if (workflowRefactorEnabled)
            {
                // Under the refactor flag every step is locked, whatever its type.
                var key = string.Format(LockKeyFormat, contextIdentifier, stepToExecute.Step.StepUuid);

                // Get or create a per-step SemaphoreSlim
                var stepLock = StepLocks.GetOrAdd(key, new SemaphoreSlim(1));

                // Acquire the lock
                await stepLock.WaitAsync().ConfigureAwait(false);
                this.logger.LogDebug("Acquired lock for step:{Stepname} workflow:{WorkflowUuid}", stepToExecute.Step.StepName, stepToExecute.Step.WorkflowUuid);
                return stepLock;
            }

            if (stepToExecute.Step.Type == StateType.Parallel)
            {
                var stepKey = string.Format(LockKeyFormat, contextIdentifier, stepToExecute.Step.StepUuid);

                // Get or create a per-step SemaphoreSlim
                var stepLock = StepLocks.GetOrAdd(stepKey, new SemaphoreSlim(1));

                // Acquire the lock
                await stepLock.WaitAsync();
                this.logger.LogDebug("Acquired lock for step:{Stepname} workflow:{WorkflowUuid}", stepToExecute.Step.StepName, stepToExecute.Step.WorkflowUuid);
                return stepLock;
            }

            // In legacy mode, non-parallel steps run without a lock.
            return null;
        }

        /// <summary>
        /// Maps one step result to a workflow result. InProgress tells ExecuteAsync to continue
        /// with the next step.
        /// </summary>
        private async Task<WorkflowExecutionResult> DetermineWorkflowStatusAsync(WorkflowStepExecutionResult executionResult, Guid workflowUuid, Guid contextIdentifier, string scope)
        {
            this.logger.LogDebug("Determine workflow status Result:{@ExecutionResult} Workflow:{WorkflowUuid}", executionResult, workflowUuid);

            switch (executionResult.Status)
            {
                // A failure whose error was caught lets the workflow continue; an uncaught one
                // fails the workflow with no output.
                case WorkflowStepStatus.Unknown:
                case WorkflowStepStatus.Failed:
                case WorkflowStepStatus.ConditionEvaluationFailed:
                case WorkflowStepStatus.RemovalFailed:
                case WorkflowStepStatus.BlockRemovalFailed:
                    return executionResult.IsErrorCaught ? WorkflowExecutionResult.InProgress() : WorkflowExecutionResult.Failed(null);
                // Blocking statuses stop the workflow as Blocked, without output.
                case WorkflowStepStatus.Blocked:
                case WorkflowStepStatus.ConditionEvaluationBlocked:
                    return WorkflowExecutionResult.Blocked(null);
                // Every other status, such as Completed, counts as success, and the workflow ends
                // only if the step is marked to end it.
                default:
                    if (!executionResult.EndWorkflow)
                    {
                        return WorkflowExecutionResult.InProgress();
                    }

                    // Reads every step status for this workflow, context and scope. For example,
                    // an end step that completes after an earlier step failed with its error
                    // caught yields CompletedWithException carrying the end step's output.
                    var stepStatuses = await this.workflowStatusRepository.GetWorkflowStepsStatusesAsync(workflowUuid, contextIdentifier, scope);
                    if (stepStatuses.Any(s => s.Status == WorkflowStepStatus.Failed && s.IsErrorCaught) ||
                        stepStatuses.Any(s => s.Status == WorkflowStepStatus.VersionConflictResolved) ||
                        stepStatuses.Any(s => s.Status == WorkflowStepStatus.CompletedWithException))
                    {
                        return WorkflowExecutionResult.CompletedWithException(executionResult.Output);
                    }

                    return WorkflowExecutionResult.Completed(executionResult.Output);
            }
        }

        /// <summary>
        /// Derives the workflow result from the stored statuses, checking in this priority order:
        /// uncaught failure, other failure kinds, blocked, all steps finished, still waiting. If
        /// none match, the result is Failed.
        /// </summary>
        private async Task<WorkflowExecutionResult> DetermineFinalWorkflowStateAsync(Workflow workflow, Guid contextIdentifier, string scope)
        {
            // No more steps to execute, determine the final workflow status
            var steps = await this.workflowStatusRepository.GetWorkflowStepsStatusesAsync(workflow.WorkflowUuid, contextIdentifier, null);
            // Statuses are read for every scope and then filtered. The join keeps a status only
            // when its step belongs to this workflow and that workflow step's Scope equals the
            // scope argument, with null matching null. A step with several status records yields
            // several entries.
            steps = workflow.Steps
                                .Join(
                                    steps,
                                    workflowStep => new
                                    {
                                        StepId = workflowStep.StepUuid,
                                        Scope = workflowStep.Scope,
                                    },
                                    step => new
                                    {
                                        StepId = step.StepUuid,
                                        Scope = scope ?? null,
                                    },
                                    (workflowStep, step) => step)
                .ToList();

            // Check if any steps are failed
            if (steps.Any(step => step.Status == WorkflowStepStatus.Failed && !step.IsErrorCaught))
            {
                // The workflow output is the output of the first uncaught failure.
                return WorkflowExecutionResult.Failed(steps.FirstOrDefault(step => step.Status == WorkflowStepStatus.Failed && !step.IsErrorCaught)?.Output);
            }

            if (steps.Any(step =>
                step.Status == WorkflowStepStatus.ConditionEvaluationFailed || step.Status == WorkflowStepStatus.RemovalFailed || step.Status == WorkflowStepStatus.BlockRemovalFailed))
            {
                // Never null here, because the Any check guarantees that a matching step exists.
                return this.GetExecutionResultForFailedStatus(steps, [WorkflowStepStatus.ConditionEvaluationFailed, WorkflowStepStatus.RemovalFailed, WorkflowStepStatus.BlockRemovalFailed]);
            }

            if (steps.Any(step =>
                step.Status == WorkflowStepStatus.Blocked || step.Status == WorkflowStepStatus.ConditionEvaluationBlocked))
            {
                // The output comes from the first Blocked step, so it is null when only
                // ConditionEvaluationBlocked steps exist.
                return WorkflowExecutionResult.Blocked(steps.FirstOrDefault(step => step.Status == WorkflowStepStatus.Blocked)?.Output);
            }

            // An empty list skips this block, passes the waiting check and ends as Failed.
            if (steps.Any())
            {
                // ConditionNotMet counts as finished; for example, statuses Completed and
                // ConditionNotMet give Completed.
                if (steps
                    .All(step => step.Status == WorkflowStepStatus.Completed ||
                    step.Status == WorkflowStepStatus.Failed && step.IsErrorCaught ||
                    step.Status == WorkflowStepStatus.ConditionNotMet ||
                    step.Status == WorkflowStepStatus.VersionConflictResolved ||
                    step.Status == WorkflowStepStatus.CompletedWithException))
                {
                    // If all steps are either completed or failing with error caught
                    var stepsPair = workflow.Steps
                                .Join(
                                    steps,
                                    step => new
                                    {
                                        StepId = step.StepUuid,
                                        Scope = step.Scope,
                                    },
                                    stepStatus => new
                                    {
                                        StepId = stepStatus.StepUuid,
                                        Scope = scope ?? null,
                                    },
                                    (step, stepStatus) => (step, stepStatus))
                        .ToList();

                    if (stepsPair.Any(s => s.stepStatus.Status == WorkflowStepStatus.Failed && s.stepStatus.IsErrorCaught) ||
                        stepsPair.Any(s => s.stepStatus.Status == WorkflowStepStatus.VersionConflictResolved) ||
                        stepsPair.Any(s => s.stepStatus.Status == WorkflowStepStatus.CompletedWithException))
                    {
                        // The output comes from the status paired with the workflow step marked
                        // End. Without such a pair, FirstOrDefault returns a default tuple and the
                        // output is null.
                        return WorkflowExecutionResult.CompletedWithException(stepsPair.FirstOrDefault(step => step.step.End).stepStatus?.Output);
                    }

                    return WorkflowExecutionResult.Completed(stepsPair.FirstOrDefault(step => step.step.End).stepStatus?.Output);
                }
            }

            // did not found failed step, but found inProgress step that has not yet started
            if (steps.Any(step => step.Status == WorkflowStepStatus.InProgress ||
                step.Status == WorkflowStepStatus.WaitingForEvent ||
                step.Status == WorkflowStepStatus.WaitingForTimeWindow ||
                step.Status == WorkflowStepStatus.WaitingToBeRetried))
            {
                // Any waiting or in-progress status keeps the workflow in progress.
                return WorkflowExecutionResult.InProgress();
            }

            this.logger.LogDebug("Unable to determine final workflow status, setting to failed {WorkflowUuid}", workflow.WorkflowUuid);
            // Reached for an empty list, or for a mix of statuses that none of the checks above
            // matched.
            return WorkflowExecutionResult.Failed(null);
        }

        /// <summary>
        /// Fails with the output of the first status, in list order, that is in the given set, or
        /// returns null when none match.
        /// </summary>
        private WorkflowExecutionResult GetExecutionResultForFailedStatus(IReadOnlyList<DeviceWorkflowStep> allStepStatuses, IReadOnlyList<WorkflowStepStatus> expectedStatus)
        {
            var failedStep = allStepStatuses.FirstOrDefault(step => expectedStatus.Contains(step.Status));
            return failedStep != null ? WorkflowExecutionResult.Failed(failedStep.Output) : null;
        }

        /// <summary>
        /// Finds the one step this context has in progress and pairs its workflow definition with
        /// its stored status. The repository query has no scope; scope is applied in the join.
        /// Returns a default tuple with Step null when nothing matches.
        /// </summary>
        private async Task<(WorkflowStep Step, DeviceWorkflowStep DeviceStep)> GetNextStepToExecuteAsync(Workflow workflow, Guid contextIdentifier, string scope, bool workflowRefactorEnabled)
        {
            var stepsInProgress = await this.workflowStatusRepository.GetWorkflowStepsByStatusAsync(workflow.WorkflowUuid, contextIdentifier, WorkflowStepStatus.InProgress);

            try
            {
                this.logger.LogDebug("Steps in progress for workflow:{WorkflowUuid} contextIdentifier:{ContextIdentifier} scope:{Scope} stepsIds:{StepIds}", workflow.WorkflowUuid, contextIdentifier, scope, string.Join(",", stepsInProgress.Select(x => x?.StepUuid)));

                List<(WorkflowStep Step, DeviceWorkflowStep DeviceStep)> nextStepToExecute;
                if (workflowRefactorEnabled)
                {
                    // Refactor mode considers only unscoped workflow steps and ignores the scope
                    // argument.
                    nextStepToExecute = [.. workflow.Steps
                                    .Where(workflowStep => workflowStep.Scope == null)
                                    .Join(
                                        stepsInProgress,
                                        workflowStep => new
                                        {
                                            StepId = workflowStep.StepUuid,
                                        },
                                        stepId => new
                                        {
                                            StepId = stepId.StepUuid,
                                        },
                                        (workflowStep, stepId) => (workflowStep, stepId))
                        ];
                }
                else
                {
                    // Legacy mode matches on step id and also requires the workflow step's Scope
                    // to equal the scope argument.
                    nextStepToExecute = [.. workflow.Steps
                                    .Join(
                                        stepsInProgress,
                                        workflowStep => new
                                        {
                                            StepId = workflowStep.StepUuid,
                                            Scope = workflowStep.Scope,
                                        },
                                        stepId => new
                                        {
                                            StepId = stepId.StepUuid,
                                            Scope = scope ?? null,
                                        },
                                        (workflowStep, stepId) => (workflowStep, stepId))
                        ];
                }

                this.logger.LogDebug("Next step to execute {@StepToExecute}", nextStepToExecute);

                // SingleOrDefault throws when more than one step matches, and the catch below
                // handles that.
                return nextStepToExecute.SingleOrDefault();
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error in finding next step for workflow:{WorkflowUuid} Steps in progress:{StepsInProgress}", workflow.WorkflowUuid, stepsInProgress);
                this.logger.LogDebug("Workflow details:{WorkflowDefinition}", workflow);
                this.logger.LogDebug("Error stack trace {StackTrace}", e.StackTrace);

                // Since this step might be contributing to the workflow failure, setting it to failed
                foreach (var step in stepsInProgress)
                {
                    this.logger.LogDebug("Setting step status as Failed for workflow:{WorkflowUuid} stepId:{StepId}", workflow.WorkflowUuid, step.StepUuid);
                    var stepExecutionInfo = new StepExecutionInfo
                    {
                        StatusInfo = new StatusInfo
                        {
                            Code = WorkflowStepStatusCode.STEP_FAILED_AT_RUNTIME.GetValue()
                        },
                        ExecutionLogs = e.Message
                    };
                    // Every in-progress status read above is marked Failed with the runtime
                    // failure code and the exception message.
                    step.Status = WorkflowStepStatus.Failed;
                    step.StepExecutionInfo = stepExecutionInfo;
                }

                // All marked statuses are saved in one call before the exception is rethrown to
                // ExecuteAsync.
                await this.workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(stepsInProgress);
                throw;
            }
        }
    }
}
