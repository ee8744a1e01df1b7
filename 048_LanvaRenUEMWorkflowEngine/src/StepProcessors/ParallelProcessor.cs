/*
 * Runs a parallel step: it reads the stored statuses of the branch steps named in the step's
 * semicolon-separated Children for the current context. From those statuses it decides whether the
 * parallel is already complete, failed or blocked. Otherwise it initializes and starts the
 * remaining branches concurrently and folds their results into one execution result. The
 * workflowRefactorEnabled flag picks between two paths. The refactor path runs branches through
 * the step processor factory, counts failed-but-caught branches as finished, and writes changed
 * branch statuses back. The legacy path consults the step catcher first and runs branches through
 * the branch processor. ProcessParentStep is a separate entry point that only reports whether the
 * parallel scope has been resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.StepProcessors
{
    /// <summary>
    /// Holds only the injected dependencies in readonly fields; all per-execution state lives in
    /// locals, so one instance can serve many parallel steps and contexts.
    /// </summary>
    public class ParallelProcessor : IParallelProcessor
    {
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        /// <summary>
        /// Resolves an IStepProcessor from the branch step's Type name; used only on the refactor
        /// path in CreateBranchTasks.
        /// </summary>
        private readonly IServiceFactory stepProcessorFactory;
        private readonly IEventPublisher eventPublisher;
        /// <summary>
        /// Runs a branch on the legacy path only; the refactor path uses the factory instead.
        /// </summary>
        private readonly IBranchProcessor branchProcessor;
        private readonly ILogger<ParallelProcessor> logger;
        /// <summary>
        /// The legacy path calls the synchronous catch check before running branches; both paths
        /// call the asynchronous variant after the branches have run.
        /// </summary>
        private readonly IStepCatcher stepCatcher;

        public ParallelProcessor(IWorkflowStatusRepository workflowStatusRepository, IEventPublisher eventPublisher, IBranchProcessor branchProcessor, IServiceFactory stepProcessorFactory, ILogger<ParallelProcessor> logger, IStepCatcher stepCatcher)
        {

            this.workflowStatusRepository = workflowStatusRepository;
            this.eventPublisher = eventPublisher;
            this.branchProcessor = branchProcessor;
            this.stepProcessorFactory = stepProcessorFactory;
            this.logger = logger;
            this.stepCatcher = stepCatcher;
        }

        /// <summary>
        /// Returns immediately from the stored branch statuses when they already settle the
        /// parallel. Otherwise it falls through to ProcessBranchesAsync, which runs the unfinished
        /// branches and builds the result from their outcomes.
        /// </summary>
        public async Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false)
        {
            logger.LogDebug("Processing Parallel step:{@Step} workflow:{WorkflowUuid}", workflowStep, workflow.WorkflowUuid);
            // Children is parsed in order; for example "a;b" yields two branch GUIDs. Any segment
            // that is not a GUID, including an empty one left by a trailing semicolon, makes
            // Guid.Parse throw a FormatException.
            var branches = workflowStep.Children.Split(';').Select(Guid.Parse).ToList();

            // A null answer from the repository is treated as an empty list. No stored statuses
            // then means nothing is complete, and every branch gets run below.
            var branchStepsStatuses = await workflowStatusRepository.GetWorkflowStepsStatusesAsync(branches, context.ContextIdentifier) ?? new List<DeviceWorkflowStep>();

            if (workflowRefactorEnabled)
            {
                // The Count > 0 guard matters because All on an empty list is true; without it, a
                // parallel with no stored branch rows would count as completed at once. A Failed
                // branch whose error was caught counts as finished here.
                bool ConditionsAreCompleted() => branchStepsStatuses.Count > 0 && branchStepsStatuses.All(s => s.Status == WorkflowStepStatus.Completed ||
                                                                                                               s.Status == WorkflowStepStatus.CompletedWithException ||
                                                                                                               (s.Status == WorkflowStepStatus.Failed && s.IsErrorCaught));

                if (ConditionsAreCompleted())
                {
                    // A caught failure is folded in with CompletedWithException, so the parallel
                    // completes with an exception rather than cleanly.
                    var anyBranchWithExceptions = branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.CompletedWithException ||
                                                                               (s.Status == WorkflowStepStatus.Failed && s.IsErrorCaught));
                    // The parallel itself contributes no output, so DetermineStepState gets null.
                    return DetermineStepState(workflowStep, null, anyBranchWithExceptions);
                }
                else if (branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.Failed && !s.IsErrorCaught))
                {
                    // The order of checks decides mixed cases: with one uncaught Failed branch and
                    // one Blocked branch, the parallel fails, because failure is tested before
                    // blocking.
                    return WorkflowStepExecutionResult.Failed(WorkflowStepStatusCode.STEP_IN_GROUP_FAILED, ExecutionErrorCode.BranchFailed);
                }
                else if (branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.Blocked))
                {
                    // Blocked is reported only when no branch has an uncaught failure and the
                    // branches are not all finished.
                    return WorkflowStepExecutionResult.Block(WorkflowStepStatusCode.STEP_IN_GROUP_BLOCKED);
                }

                // Reached when some branches have no status row yet or are still InProgress.
                return await ProcessBranchesAsync(workflowStep, context, workflow, branches, branchStepsStatuses, workflowRefactorEnabled);
            }
            else
            {
                // On the legacy path, any non-null catch result from the stored statuses and the
                // step's data takes precedence over every status check below.
                var catchResult = this.stepCatcher.GetParallelCatchExecutionResult(branchStepsStatuses, workflowStep, context.Data);
                if (catchResult != null)
                {
                    return catchResult;
                }

                // Only Completed and CompletedWithException count here. A Failed branch, caught or
                // not, falls to the failure branch below unless the catcher already returned.
                bool ConditionsAreCompleted() => branchStepsStatuses.Count > 0 && branchStepsStatuses.All(s => s.Status == WorkflowStepStatus.Completed || s.Status == WorkflowStepStatus.CompletedWithException);
                if (ConditionsAreCompleted())
                {
                    var anyBranchWithExceptions = branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.CompletedWithException);
                    return DetermineStepState(workflowStep, null, anyBranchWithExceptions);
                }
                else if (branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.Failed))
                {
                    // Any Failed branch fails the parallel; unlike the refactor path,
                    // IsErrorCaught is not consulted here.
                    return WorkflowStepExecutionResult.Failed(WorkflowStepStatusCode.STEP_IN_GROUP_FAILED, ExecutionErrorCode.BranchFailed);
                }
                else if (branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.Blocked))
                {
                    return WorkflowStepExecutionResult.Block(WorkflowStepStatusCode.STEP_IN_GROUP_BLOCKED);
                }

                // Same hand-off as the refactor path; the flag is passed on so branch selection
                // and execution follow the legacy rules.
                return await ProcessBranchesAsync(workflowStep, context, workflow, branches, branchStepsStatuses, workflowRefactorEnabled);
            }
        }

        /// <summary>
        /// It will Check status has marked blocking child of parallel step. Return true  if Parallel step need to wait all blocking step is completed.
        /// It will return true As per workflow configuration we should call blocking API all devices in parallel at once. And once all batch of devices will joined intouch to Parallel step then
        /// Once we done with child then need to call IsParallelCompleteAsync to mark Parallel as complete.
        /// It will occur only once as once Parallel state again call ProcessAsync it will marked as Done so it will not get here again.
        /// Another reason to introduce this API  it's an Async Step we can't removed child in BlockingApiTaskProcessor so it's OK to remove parent
        /// when we have full control as all flow is done.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ProcessParentStep(StepExecutionContext context, Workflow workflow, Guid currentScope)
        {
            // Single throws if currentScope does not match exactly one step in the workflow.
            var parallelStep = workflow.Steps.Single(s => s.StepUuid == currentScope);
            var branches = parallelStep.Children.Split(';').Select(Guid.Parse).ToList();
            // The parallel's own GUID is appended so that one repository call returns both the
            // branch rows and the parent row; the two are separated just below.
            branches.Add(parallelStep.StepUuid);

            var stepsStatuses = await workflowStatusRepository.GetWorkflowStepsStatusesAsync(branches, context.ContextIdentifier) ?? new List<DeviceWorkflowStep>();
            var branchStepsStatuses = stepsStatuses.Where(x => x.StepUuid != parallelStep.StepUuid).ToList();

            // A missing parent row falls through to the branch evaluation, exactly like an
            // InProgress parent.
            var currentScopeStatus = stepsStatuses.FirstOrDefault(x => x.StepUuid == parallelStep.StepUuid);
            if (currentScopeStatus != null && currentScopeStatus.Status != WorkflowStepStatus.InProgress)
            {
                // We need this check to ensure we do not process more than once if already in a terminal state.
                // Because this method will be called by every blocking step in parallel.
                switch (currentScopeStatus.Status)
                {
                    // Every terminal status of the parent reports true, so repeated calls after
                    // the parallel is resolved keep giving the same answer without re-evaluating
                    // branches.
                    case WorkflowStepStatus.Completed:
                    case WorkflowStepStatus.CompletedWithException:
                    case WorkflowStepStatus.Failed:
                    case WorkflowStepStatus.Blocked:
                        return true;
                    default:
                        // Any other non-InProgress parent status, such as a waiting status,
                        // reports false.
                        return false;
                }
            }

            // Uses the same finish rule as the refactor path of ProcessAsync: a caught failure
            // counts as done, and an empty list never counts as complete.
            bool ConditionsAreCompleted() => branchStepsStatuses.Count > 0 && branchStepsStatuses.All(s => s.Status == WorkflowStepStatus.Completed ||
                                                                                                           s.Status == WorkflowStepStatus.CompletedWithException ||
                                                                                                           (s.Status == WorkflowStepStatus.Failed && s.IsErrorCaught));
            if (ConditionsAreCompleted())
            {
                // True means the parallel is resolved, not that it succeeded. Completion, an
                // uncaught failure and a block all return true so the caller can proceed with the
                // parent.
                return true;
            }
            else if (branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.Failed && !s.IsErrorCaught))
            {
                // An uncaught failure in any branch resolves the parallel even while other
                // branches are still running.
                return true;
            }
            else if (branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.Blocked))
            {
                return true;
            }

            // Some branch is still pending, for example InProgress, with no uncaught failure and
            // no block.
            return false;
        }

        /// <summary>
        /// Runs only on the refactor path, after every branch task has finished. It reconciles the
        /// stored branch rows with the results the tasks returned.
        /// </summary>
        private async Task ProcessBranchResults(IReadOnlyList<(Task<WorkflowStepExecutionResult> task, WorkflowStep step)> branchTasks,
                                                IReadOnlyList<Guid> branches,
                                                StepExecutionContext context)
        {
            // The statuses are re-read after the branches ran, so they include whatever the branch
            // processors persisted during this run.
            var statuses = await this.workflowStatusRepository.GetWorkflowStepsStatusesAsync(branches, context.ContextIdentifier) ?? new List<DeviceWorkflowStep>();

            foreach (var branch in branchTasks)
            {
                // A branch with no stored row is skipped entirely, so this method never creates a
                // missing branch row.
                var result = statuses.FirstOrDefault(s => s.StepUuid == branch.step.StepUuid);
                // Reading task.Result does not block here, because the caller awaited Task.WhenAll
                // on these tasks first. A write happens only when the stored status differs from
                // the returned one.
                if (result != null && result.Status != branch.task.Result.Status)
                {
                    // The parallel's context data is stored as the branch input, matching what
                    // InitializeBranchAsync stored.
                    var status = new DeviceWorkflowStep
                    {
                        DeviceUuid = context.ContextIdentifier,
                        WorkflowUuid = branch.step.WorkflowUuid,
                        StepUuid = branch.step.StepUuid,
                        Status = branch.task.Result.Status,
                        Input = context.Data
                    };
                    // One repository write is made for each changed branch, and its event is
                    // published only after the write.
                    await this.workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { status });

                    await this.PublishWorkflowStepEventAsync(branch.step.StepName, branch.task.Result.Status, context);
                }
            }
        }

        /// <summary>
        /// Maps a status to its event type and publishes it. A status not listed in the switch
        /// publishes nothing.
        /// </summary>
        private async Task PublishWorkflowStepEventAsync(string stepName, WorkflowStepStatus workflowStepStatus, StepExecutionContext stepExecutionContext)
        {
            switch (workflowStepStatus)
            {
                case WorkflowStepStatus.InProgress:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepInProgressEvent(stepName,
                        stepExecutionContext.WorkflowUuid,
                        stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.Completed:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepCompletedEvent(stepName,
                        stepExecutionContext.WorkflowUuid,
                        stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                // VersionConflictResolved is announced as a completed-with-conflicts event rather
                // than as a status of its own.
                case WorkflowStepStatus.VersionConflictResolved:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepCompletedWithConflictsEvent(stepName,
                        stepExecutionContext.WorkflowUuid,
                        stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId
                        )).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.CompletedWithException:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepCompletedWithExceptionEvent(stepName,
                        stepExecutionContext.WorkflowUuid,
                        stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.Failed:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepFailedEvent(stepName,
                            stepExecutionContext.WorkflowUuid,
                            stepExecutionContext.ContextIdentifier,
                            stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.Blocked:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepBlockedEvent(stepName,
                            stepExecutionContext.WorkflowUuid,
                            stepExecutionContext.ContextIdentifier,
                            stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.WaitingForEvent:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepWaitingForEvent(stepName,
                            stepExecutionContext.WorkflowUuid,
                            stepExecutionContext.ContextIdentifier,
                            stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.WaitingForSchedule:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepWaitingForSchedule(stepName,
                            stepExecutionContext.WorkflowUuid,
                            stepExecutionContext.ContextIdentifier,
                            stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.WaitingToBeRetried:
                    await this.eventPublisher
                    .PublishWorkflowStepEventAsync(new WorkflowStepWaitingToBeRetried(stepName,
                        stepExecutionContext.WorkflowUuid,
                        stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId
                    )).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Chooses which branches still need to run and initializes those seen for the first time.
        /// It then starts all chosen branches concurrently and waits for all of them before
        /// building the parallel's result.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> ProcessBranchesAsync(WorkflowStep parallelStep,
                                                                             StepExecutionContext context,
                                                                             Workflow workflow,
                                                                             IReadOnlyList<Guid> branches,
                                                                             IReadOnlyList<DeviceWorkflowStep> branchStepsStatuses,
                                                                             bool workflowRefactorEnabled)
        {
            // Hold on to which step we need to execute
            var branchSteps = new List<WorkflowStep>();

            foreach (var branchUuid in branches)
            {
                // SingleOrDefault throws if the status list holds more than one row for the same
                // branch GUID.
                var branchStatus = branchStepsStatuses.SingleOrDefault(b => b.StepUuid == branchUuid);

                if (workflowRefactorEnabled)
                {
                    // On the refactor path, only branches with no row or an InProgress row run.
                    // Completed, Failed, Blocked and other stored branches are skipped in this
                    // run.
                    if (branchStatus == null || branchStatus.Status == WorkflowStepStatus.InProgress)
                    {
                        // Single throws if a GUID from Children has no matching step in the
                        // workflow.
                        var stepDetails = workflow.Steps.Single(s => s.StepUuid == branchUuid);
                        branchSteps.Add(stepDetails);

                        // If the branch status is not in progress then it's the first time we've seen it,
                        // so the status of the branch has to be initialized.
                        if (branchStatus?.Status != WorkflowStepStatus.InProgress)
                        {
                            // Inside this block the status is either null or InProgress, so only
                            // branches with no row are initialized. An InProgress branch is re-run
                            // without being re-initialized.
                            await InitializeBranchAsync(workflow, stepDetails, context);
                        }
                    }
                }
                else
                {
                    //Do not execute completed or already processed steps. Fix for Array Processor
                    if (branchStatus == null || (branchStatus.Status != WorkflowStepStatus.Completed && branchStatus.Status != WorkflowStepStatus.InProgress))
                    {
                        // Add the step to the list of next steps
                        var stepDetails = workflow.Steps.Single(s => s.StepUuid == branchUuid);
                        // On the legacy path, any stored status other than Completed or InProgress
                        // is run again. This includes Failed, Blocked and CompletedWithException.
                        branchSteps.Add(stepDetails);
                        // This method should be called only once upon receiving the parallel step
                        var statuses = await this.workflowStatusRepository.GetWorkflowStepsStatusesAsync(workflow.WorkflowUuid, context.ContextIdentifier, branchUuid.ToString());
                        // The statuses fetched for this branch let the four-argument overload skip
                        // inner steps already Completed. That overload marks both the branch and
                        // its first pending inner step InProgress.
                        await InitializeBranchAsync(workflow, stepDetails, context, statuses);
                    }
                }
            }

            // Each task starts as soon as it is created, so the branches run concurrently.
            var branchTasks = CreateBranchTasks(branchSteps, workflow, context, workflowRefactorEnabled);
            // Branch exceptions are turned into Failed results inside each task, so this await
            // normally completes even when a branch processor throws.
            await Task.WhenAll(branchTasks.Select(s => s.task));

            if (workflowRefactorEnabled)
            {
                // Update the branches status in the db
                await ProcessBranchResults(branchTasks, branches, context);

                // Update the parallel state if all conditions are completed with the new status information.
                var parallelExecutionResult = await ProcessBranchResultsAsync(branchTasks, parallelStep, branches, context);

                // Return what happened with the branches
                return parallelExecutionResult;
            }
            else
            {
                // The legacy path does not write the task results back; the aggregation relies on
                // whatever the branch processors persisted.
                return await ProcessBranchResultsAsync(branchTasks, parallelStep, branches, context);
            }
        }

        /// <summary>
        /// Call this method when we reach the parallel the first time.
        /// </summary>
        private async Task InitializeBranchAsync(Workflow workflow,
                                                 WorkflowStep branchStep,
                                                 StepExecutionContext stepExecutionContext)
        {

            // Marks only the branch step itself InProgress, with the parallel's data as its input;
            // the inner steps of the branch are left to the step processor.
            var displayStepState = new DeviceWorkflowStep
            {
                DeviceUuid = stepExecutionContext.ContextIdentifier,
                WorkflowUuid = workflow.WorkflowUuid,
                StepUuid = branchStep.StepUuid,
                Status = WorkflowStepStatus.InProgress,
                Input = stepExecutionContext.Data
            };

            // The row is stored before the event is published, so anyone reacting to the event can
            // already find the InProgress status.
            await this.workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { displayStepState });

            await this.eventPublisher.
                PublishWorkflowStepEventAsync(new WorkflowStepInProgressEvent(branchStep.StepName, workflow.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                stepExecutionContext.CorrelationId));
        }

        /// <summary>
        /// Call this method when the branch state is not initialized or we come back from an intermediary state.
        /// </summary>
        private async Task InitializeBranchAsync(Workflow workflow,
                                                 WorkflowStep branchStep,
                                                 StepExecutionContext stepExecutionContext,
                                                 IReadOnlyList<DeviceWorkflowStep> branchStepsStatuses)
        {
            // The branch row is written without Input; only the row for the inner start step
            // carries the context data.
            var displayStepState = new DeviceWorkflowStep
            {
                DeviceUuid = stepExecutionContext.ContextIdentifier,
                WorkflowUuid = workflow.WorkflowUuid,
                StepUuid = branchStep.StepUuid,
                Status = WorkflowStepStatus.InProgress
            };

            // The branch's Next is taken as its first inner step; a null, empty or non-GUID Next
            // makes Guid.Parse throw.
            var startStep = Guid.Parse(branchStep.Next);

            if (branchStepsStatuses != null)
            {
                // Skip the steps of the branch that are already completed
                while (branchStepsStatuses.SingleOrDefault(s => s.StepUuid == startStep)?.Status == WorkflowStepStatus.Completed)
                {
                    // Walks the Next chain past stored Completed steps. For example, if S1 is
                    // Completed and points to S2, which is not Completed, then startStep becomes
                    // S2. A Completed step with an empty Next makes Guid.Parse throw.
                    startStep = Guid.Parse(workflow.Steps.Single(s => s.StepUuid == startStep).Next);
                }
            }

            // The first inner step that is not completed is marked InProgress, so the branch
            // resumes there instead of at its beginning.
            var nextStepState = new DeviceWorkflowStep
            {
                DeviceUuid = stepExecutionContext.ContextIdentifier,
                WorkflowUuid = workflow.WorkflowUuid,
                StepUuid = startStep,
                Status = WorkflowStepStatus.InProgress,
                Input = stepExecutionContext.Data
            };

            // Both rows go into one repository call, before either event is published.
            await this.workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { displayStepState, nextStepState });

            await this.eventPublisher.
                PublishWorkflowStepEventAsync(new WorkflowStepInProgressEvent(branchStep.StepName, workflow.WorkflowUuid, stepExecutionContext.ContextIdentifier, stepExecutionContext.CorrelationId));
            // The second event names the resume step, which may differ from the branch's own Next
            // after the skip loop.
            await this.eventPublisher.
                PublishWorkflowStepEventAsync(new WorkflowStepInProgressEvent(workflow.Steps.Single(s => s.StepUuid == startStep).StepName, workflow.WorkflowUuid, stepExecutionContext.ContextIdentifier, stepExecutionContext.CorrelationId));
        }

        /// <summary>
        /// Builds one task per branch step and pairs it with its step, so later code can match each
        /// result to the branch it came from.
        /// </summary>
        private IReadOnlyList<(Task<WorkflowStepExecutionResult> task, WorkflowStep step)> CreateBranchTasks(IReadOnlyList<WorkflowStep> branchSteps,
                                                                                                              Workflow workflow,
                                                                                                              StepExecutionContext context,
                                                                                                              bool workflowRefactorEnabled)
        {
            var branchTasks = new List<(Task<WorkflowStepExecutionResult> task, WorkflowStep step)>();

            foreach (var branchStep in branchSteps)
            {
                // Each branch gets its own context carrying the branch step's GUID, name and
                // timeout. The workflow, context identifier, data and correlation id are copied
                // from the parallel's context.
                var branchContext = new StepExecutionContext(workflow.WorkflowUuid,
                    context.ContextIdentifier,
                    branchStep.StepUuid,
                    branchStep.StepName,
                    context.Data,
                    context.CorrelationId,
                    branchStep.TimeoutSeconds);

                if (workflowRefactorEnabled)
                {
                    // Execute every branch and get back an execution result
                    async Task<WorkflowStepExecutionResult> ExecuteStepAsync()
                    {
                        try
                        {
                            // The processor is resolved from the branch step's Type name, so a
                            // branch is executed as whatever step type it declares.
                            return await this.stepProcessorFactory
                                .GetInstance<IStepProcessor>(branchStep.Type.ToString())
                                .ProcessAsync(branchStep, branchContext, workflow, workflowRefactorEnabled);
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Error executing a parallel step, setting the status to failed. StepName:{StepName} workflow:{WorkflowUuid}", branchContext.StepName, branchContext.WorkflowUuid);

                            // A thrown exception becomes a Failed result with the runtime error
                            // code and the exception message, so one failing branch does not fault
                            // Task.WhenAll or stop the others.
                            return WorkflowStepExecutionResult.Failed(new StepExecutionInfo
                            {
                                StatusInfo = new StatusInfo
                                {
                                    Code = WorkflowStepStatusCode.PARALLEL_STEP_FAILED_AT_RUNTIME.GetValue()
                                },
                                ExecutionLogs = e.Message
                            }, ExecutionErrorCode.Runtime, branchContext.Data);
                        }
                    }
                    // Calling the local function starts the branch right away. Each loop iteration
                    // captures its own branchStep and branchContext, so the closures do not share
                    // a variable.
                    branchTasks.Add((ExecuteStepAsync(), branchStep));
                }
                else
                {
                    async Task<WorkflowStepExecutionResult> ExecuteStepAsync()
                    {
                        try
                        {
                            // The branch processor is always called with the refactor flag false
                            // on this path.
                            return await this.branchProcessor
                                .ProcessAsync(branchStep, branchContext, workflow, false);
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Error executing the branch step, setting the status to failed. StepName:{StepName} workflow:{WorkflowUuid}", branchContext.StepName, branchContext.WorkflowUuid);
                            return WorkflowStepExecutionResult.Failed(new StepExecutionInfo
                            {
                                StatusInfo = new StatusInfo
                                {
                                    Code = WorkflowStepStatusCode.PARALLEL_STEP_FAILED_AT_RUNTIME.GetValue()
                                },
                                ExecutionLogs = e.Message
                            }, ExecutionErrorCode.Runtime, branchContext.Data);
                        }
                    }

                    // Same pairing as the refactor path; the task is already running when it is
                    // added.
                    branchTasks.Add((ExecuteStepAsync(), branchStep));
                }
            }

            return branchTasks;
        }

        /// <summary>
        /// Build a state from the list of branch in progress tasks.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> ProcessBranchResultsAsync(IReadOnlyList<(Task<WorkflowStepExecutionResult> task, WorkflowStep step)> branchTasks, WorkflowStep parallelStep, IReadOnlyList<Guid> branches, StepExecutionContext context)
        {
            // The catcher sees both the stored statuses (through the branch GUIDs) and this run's
            // task results; a non-null result overrides the checks below.
            var catchResult = await stepCatcher.GetParallelCatchExecutionResultAsync(branches, branchTasks, context.ContextIdentifier, parallelStep, context.Data);
            if (catchResult != null)
            {
                return catchResult;
            }
            // Only this run's results are tested here, so a Failed status stored from an earlier
            // run does not fail the parallel at this point. Failure is tested before blocking.
            if (branchTasks.Any(r => r.task.Result.Status == WorkflowStepStatus.Failed))
            {
                return WorkflowStepExecutionResult.Failed(WorkflowStepStatusCode.STEP_IN_GROUP_FAILED, ExecutionErrorCode.BranchFailed);
            }
            else if (branchTasks.Any(r => r.task.Result.Status == WorkflowStepStatus.Blocked))
            {
                return WorkflowStepExecutionResult.Block(WorkflowStepStatusCode.STEP_IN_GROUP_BLOCKED);
            }

            // Reached when no branch run in this pass failed or blocked; completion is decided
            // from results and, if needed, stored statuses.
            return await CheckIfParallelIsCompleteAsync(parallelStep, branches, branchTasks, context);
        }

        /// <summary>
        /// Builds the successful result: CompletedWithException if any branch had one, otherwise a
        /// plain Next result, carrying the given output.
        /// </summary>
        private WorkflowStepExecutionResult DetermineStepState(WorkflowStep workflowStep, JToken parallelOutput, bool anyBranchWithExceptions = false)
        {
            var parallelExecutionResult = anyBranchWithExceptions
                                        ? WorkflowStepExecutionResult.CompletedWithException(parallelOutput)
                                        : WorkflowStepExecutionResult.Next(parallelOutput);
            // An end step sets EndWorkflow and returns before Next is read, so Next is ignored on
            // an end step.
            if (workflowStep.End)
            {
                parallelExecutionResult.EndWorkflow = true;
                return parallelExecutionResult;
            }

            // A blank Next leaves NextStepToExecute unset; a non-blank value that is not a GUID
            // makes Guid.Parse throw.
            if (!string.IsNullOrWhiteSpace(workflowStep.Next))
            {
                parallelExecutionResult.NextStepToExecute = Guid.Parse(workflowStep.Next);
            }

            return parallelExecutionResult;
        }

        /// <summary>
        /// Decides whether the parallel has finished. It returns DetermineStepState's result when
        /// every branch is done and InProgress otherwise.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> CheckIfParallelIsCompleteAsync(WorkflowStep parallelStep,
                                                                 IReadOnlyList<Guid> branches,
                                                                 IReadOnlyList<(Task<WorkflowStepExecutionResult> task, WorkflowStep step)> branchTasks,
                                                                 StepExecutionContext context,
                                                                 JToken parallelOutput = null)
        {
            // If not every branch was executed in this run, the stored statuses of the branches decide whether the parallel is complete.
            bool ConditionsAreCompleted;
            bool AreExceptionsInBranches;
            // When every branch ran in this pass, their results are enough. For example, with
            // three branches where one was already Completed and only two ran, the counts differ
            // and the stored statuses decide.
            if (branches.Count == branchTasks.Count)
            {
                ConditionsAreCompleted = branchTasks.Count > 0 && branchTasks.All(r => r.task.Result.Status == WorkflowStepStatus.Completed ||
                                                                                       r.task.Result.Status == WorkflowStepStatus.CompletedWithException);
                AreExceptionsInBranches = branchTasks.Count > 0 && branchTasks.Any(r => r.task.Result.Status == WorkflowStepStatus.CompletedWithException);
            }
            else
            {
                // The stored rows cover all branches, including those that ran now, which on the
                // refactor path were just written back by ProcessBranchResults.
                var branchStepsStatuses = await workflowStatusRepository.GetWorkflowStepsStatusesAsync(branches, context.ContextIdentifier) ?? new List<DeviceWorkflowStep>();
                ConditionsAreCompleted = branchStepsStatuses.Count > 0 && branchStepsStatuses.All(s => s.Status == WorkflowStepStatus.Completed ||
                                                                                                        s.Status == WorkflowStepStatus.CompletedWithException);
                // An exception in either this run's results or the stored rows makes the parallel
                // complete with an exception.
                AreExceptionsInBranches = (branchTasks.Count > 0 && branchTasks.Any(r => r.task.Result.Status == WorkflowStepStatus.CompletedWithException)) ||
                                          branchStepsStatuses.Any(s => s.Status == WorkflowStepStatus.CompletedWithException);
            }

            // An unfinished parallel returns InProgress, with no next step set.
            return ConditionsAreCompleted ? DetermineStepState(parallelStep, parallelOutput, AreExceptionsInBranches)
                                          : WorkflowStepExecutionResult.InProgress();
        }
    }
}
