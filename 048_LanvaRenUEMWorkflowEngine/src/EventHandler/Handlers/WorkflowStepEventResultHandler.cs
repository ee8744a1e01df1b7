/*
 * Drives a workflow forward from one step's result. It loads the workflow, finds the step by name,
 * rebuilds its context from stored status, chooses the next step and lets the result processor act
 * before resuming. A feature flag read on each call picks the scope handling. With the flag on, a
 * finished scoped step settles its parallel parent under a per-workflow lock, and the workflow
 * resumes only if that parent is done. With the flag off, the enclosing branch and any outer
 * branch are processed. Every exception is logged and rethrown.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Workflow step event result handler of the event result mapper.
    /// </summary>
    public class WorkflowStepEventResultHandler : IWorkflowStepEventResultHandler
    {
        /// <summary>
        /// Static, so every instance in the process shares one map; each workflow UUID gets a
        /// single-slot semaphore, and no entry is removed here.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, SemaphoreSlim> ParallelStepLocks = new();
        private readonly IParallelProcessor parallelProcessor;
        private readonly IWorkflowFeatureFlagProvider workflowFeatureFlagProvider;
        private readonly IWorkflowRepository workflowRepository;
        private readonly IWorkflowEngine workflowEngine;
        private readonly IBranchProcessor branchProcessor;
        private readonly IExecutionResultProcessor resultProcessor;
        private readonly IStepRetryer stepRetryer;
        private readonly ILogger<WorkflowStepEventResultHandler> logger;
        private readonly IWorkflowStatusRepository workflowStatusRepository;

        /// <summary>
        /// A constructor for the workflow step event result handler.
        /// </summary>
        /// <param name="workflowRepository">The workflow repository instance.</param>
        /// <param name="parallelProcessor">The parallel processor instance.</param>
        /// <param name="workflowFeatureFlagProvider">The feature flag provider instance.</param>
        /// <param name="workflowEngine">The workflow engine instance.</param>
        /// <param name="branchProcessor">The branch processor instance.</param>
        /// <param name="resultProcessor">The execution result processor instance.</param>
        /// <param name="stepRetryer">The step retryer instance.</param>
        /// <param name="logger">The logger instance.</param>
        /// <param name="workflowStatusRepository">The workflow status repository instance.</param>
        public WorkflowStepEventResultHandler(
            IWorkflowRepository workflowRepository,
            IParallelProcessor parallelProcessor,
            IWorkflowFeatureFlagProvider workflowFeatureFlagProvider,
            IWorkflowEngine workflowEngine,
            IBranchProcessor branchProcessor,
            IExecutionResultProcessor resultProcessor,
            IStepRetryer stepRetryer,
            ILogger<WorkflowStepEventResultHandler> logger,
            IWorkflowStatusRepository workflowStatusRepository)
        {
            this.workflowRepository = workflowRepository;
            this.parallelProcessor = parallelProcessor;
            this.workflowFeatureFlagProvider = workflowFeatureFlagProvider;
            this.workflowEngine = workflowEngine;
            this.branchProcessor = branchProcessor;
            this.resultProcessor = resultProcessor;
            this.stepRetryer = stepRetryer;
            this.logger = logger;
            this.workflowStatusRepository = workflowStatusRepository;
        }

        /// <summary>
        /// Handles the workflow step event result.
        /// </summary>
        /// <param name="message">The event payload.</param>
        /// <param name="result">The workflow step execution result.</param>
        /// <returns>A System.Threading.Tasks.Task representing the asynchronous operation.</returns>
        public async Task HandleAsync(IWorkflowStepEventMessage message, WorkflowStepExecutionResult result)
        {
            try
            {
                Workflow workflow = await workflowRepository.GetWorkflowAsync(message.WorkflowUuid);
                // Steps are matched by name: no match gives null and the warning below, and two
                // steps with the same name make SingleOrDefault throw.
                WorkflowStep currentStep = workflow.Steps.SingleOrDefault(step => step.StepName == message.StepName);
                // Read once per event, so next-step selection, scope handling and the resume call
                // all see the same value.
                bool workflowRefactorEnabled = await workflowFeatureFlagProvider.IsFeatureEnabled("DesktopWorkflowRefactorFeatueFlag");
                if (currentStep != null)
                {
                    var workflowStepInDB = await workflowStatusRepository.GetWorkflowStepStatusAsync(currentStep.StepUuid, message.ContextIdentifier);
                    // Input comes from the stored step status and is null when no status exists;
                    // identities and timeout come from the definition and the message.
                    StepExecutionContext stepContext = new StepExecutionContext(workflow.WorkflowUuid, message.ContextIdentifier, currentStep.StepUuid, currentStep.StepName, workflowStepInDB?.Input, message.CorrelationId, currentStep.TimeoutSeconds);

                    logger.LogDebug("WorkflowUUID:{WorkflowUuid} Step Result handler event StepId:{CurrentStepUuid} Stepname:{CurrentStepName} StepStatus:{StepStatus} CorrelationId:{CorrelationId}", workflow.WorkflowUuid, currentStep.StepUuid, currentStep.StepName, result.Status, message.CorrelationId);
                    
                    // The next step is set first, so the result processor receives a result that
                    // already carries that target.
                    result = await SetNextStepToExecuteAsync(result, currentStep, stepContext, workflowRefactorEnabled);
                    result = await resultProcessor.ProcessExecutionResultAsync(result, stepContext, workflow);

                    if (workflowRefactorEnabled)
                    {
                        if (!string.IsNullOrEmpty(currentStep.Scope) && result.Status != WorkflowStepStatus.InProgress)
                        {
                            // False means the parent is not finished or the scope is not a GUID,
                            // and this event then ends without resuming the workflow.
                            if (!await ProcessParallelResults(currentStep, stepContext, workflow))
                            {
                                return;
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(currentStep.Scope))
                    {
                        // On this path Scope must be the GUID of a step in this workflow;
                        // Guid.Parse or Single throws otherwise, and the catch below handles it.
                        Guid branchUuid = Guid.Parse(currentStep.Scope);
                        WorkflowStep branchStep = workflow.Steps.Single(step => step.StepUuid == branchUuid);
                        logger.LogDebug("Current step:{StepName} in workflow:{WorkflowUuid} is executing within the scope of the branch:{BranchName}", currentStep.StepName, currentStep.WorkflowUuid, branchStep.StepName);
                        StepExecutionContext branchStepContext = new StepExecutionContext(workflow.WorkflowUuid, message.ContextIdentifier, branchStep.StepUuid, branchStep.StepName, result.Output, message.CorrelationId, branchStep.TimeoutSeconds);

                        var branchExecutionResult = await branchProcessor.ProcessAsync(branchStep, branchStepContext, workflow, workflowRefactorEnabled);

                        // Covers a branch nested in a group that sits inside another branch.
                        await ProcessParentBranchAsync(workflow, branchStep, branchStepContext, branchExecutionResult);
                    }
                    logger.LogDebug("Initiating workflow:{WorkflowUuid} in global scope to continue execution.", currentStep.WorkflowUuid);
                    await workflowEngine.ResumeWorkflowAsync(workflow, message.ContextIdentifier, workflowRefactorEnabled);
                }
                else
                {
                    // The event is dropped and the workflow is not resumed.
                    logger.LogWarning("Step:{StepName} not found due to force restart of workflow:{WorkflowUuid}", message.StepName, message.WorkflowUuid);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "WorkflowStepEventResultHandler HandleAsync had an exception processing workflow:{WorkflowUuid}", message.WorkflowUuid);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when Scope parses as a GUID and the parallel processor reports that
        /// parent finished; per-workflow locking keeps sibling results from running
        /// ProcessParentStep at once within this process.
        /// </summary>
        private async Task<bool> ProcessParallelResults(WorkflowStep currentStep, StepExecutionContext stepContext, Workflow workflow)
        {
            SemaphoreSlim parallelLock = null;
            try
            {
                var stepLock = ParallelStepLocks.GetOrAdd(workflow.WorkflowUuid, new SemaphoreSlim(1));
                await stepLock.WaitAsync().ConfigureAwait(false);
                // Set only after the wait completes, so the finally block releases only a lock
                // that was taken.
                parallelLock = stepLock;

                if (Guid.TryParse(currentStep.Scope, out Guid parentUuid))
                {
                    // Single throws unless exactly one step has the parent GUID; the lock is still
                    // released before the exception is rethrown.
                    var parallelStep = workflow.Steps.Single(step => step.StepUuid == parentUuid);
                    if (await parallelProcessor.ProcessParentStep(stepContext, workflow, parentUuid))
                    {
                        logger.LogDebug("Parallel step execution completed parallelStep:{StepName}, moving on to next step in workflow:{WorkflowUuid}", parallelStep.StepName, workflow.WorkflowUuid);
                        return true;
                    }
                }
                else
                {
                    logger.LogDebug("Invalid parent scope:{Scope} in step:{StepName} workflow:{WorkflowUuid}", currentStep.Scope, currentStep.StepName, workflow.WorkflowUuid);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception processing parallel step for step:{Stepname} workflow:{WorkflowUuid}", currentStep.StepName, workflow.WorkflowUuid);
                throw;
            }
            finally
            {
                parallelLock?.Release();
            }

            return false;
        }

        /// <summary>
        /// Walks two scope levels up: branch.Scope names a group, and group.Scope names an outer
        /// branch, which is processed with the inner branch's output as its input. If either scope
        /// is blank, it returns Next and processes nothing.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> ProcessParentBranchAsync(Workflow workflow, WorkflowStep branch, StepExecutionContext branchExecutionContext, WorkflowStepExecutionResult branchExecutionResult)
        {
            if (string.IsNullOrWhiteSpace(branch.Scope))
            {
                return WorkflowStepExecutionResult.Next();
            }

            var group = workflow.Steps.Single(step => step.StepUuid == Guid.Parse(branch.Scope));
            if (string.IsNullOrWhiteSpace(group.Scope))
            {
                return WorkflowStepExecutionResult.Next();
            }

            var step = workflow.Steps.Single(step => step.StepUuid == Guid.Parse(group.Scope));
            logger.LogDebug("Current branch group {GroupStepName} is executing within the scope of branch:{ParentStepName} in workflow:{WorkflowUuid}", group.StepName, step.StepName, workflow.WorkflowUuid);
            StepExecutionContext groupExecutionContext = new StepExecutionContext(workflow.WorkflowUuid, branchExecutionContext.ContextIdentifier, step.StepUuid, step.StepName, branchExecutionResult.Output, branchExecutionContext.CorrelationId, step.TimeoutSeconds);

            return await branchProcessor.ProcessAsync(step, groupExecutionContext, workflow, false);
        }

        /// <summary>
        /// Sets the result's next-step target by status: a time-window wait repeats the step, a
        /// failure is retried or routed by catch, and Completed or VersionConflictResolved follow
        /// Next. Other results come back unchanged.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> SetNextStepToExecuteAsync(WorkflowStepExecutionResult result, WorkflowStep currentStep, StepExecutionContext stepContext, bool workflowRefactorEnabled)
        {
            if (result.Status == WorkflowStepStatus.WaitingForTimeWindow)
            {
                result.NextStepToExecute = currentStep.StepUuid;
            }
            // Deciding next step to execute if the previous step failed
            else if (result.Status == WorkflowStepStatus.Failed)
            {
                // Retry attempts are decreased only when the retryer says a retry is needed;
                // otherwise retryPlan stays null and the catch path runs.
                var retryPlan = await stepRetryer.IsRetryNeededAsync(currentStep, result, stepContext.ContextIdentifier)
                    ? await stepRetryer.DecreaseRetryAttemptAsync(currentStep, result.StepExecutionErrorCode, stepContext.ContextIdentifier)
                    : null;
                if (retryPlan != null)
                {
                    // Looks up the configured rule for the same errors to get the full attempt
                    // count, since retryPlan.MaxAttempts holds the attempts left; First throws if
                    // no rule matches.
                    var totalRetries = currentStep.Retries.First(r => r.ErrorEquals.Any(a => retryPlan.ErrorEquals.Contains(a))).MaxAttempts;
                    logger.LogDebug("step:{StepName} in workflow:{WorkflowUuid} is set to be retried. {RetryCount} more attempts left after this.", currentStep.StepName, currentStep.WorkflowUuid, retryPlan.MaxAttempts);
                    // Back-off grows with the attempts used: with BackoffRate 2, IntervalSeconds
                    // 10, 3 configured and 2 left, the wait is 2 × 10 × (3 − 2) = 20 seconds, and
                    // with 1 left it is 40.
                    var backOffTimeInSec = TimeSpan.FromSeconds(retryPlan.BackoffRate * retryPlan.IntervalSeconds * (totalRetries - retryPlan.MaxAttempts));
                    result = WorkflowStepExecutionResult.WaitingToBeRetried("Step to be retried.", backOffTimeInSec);
                    result.NextStepToExecute = currentStep.StepUuid;
                }
                else
                {
                    // A catch that names the exact error code wins, then one that lists the All
                    // code; null Catches gives null.
                    var @catch = currentStep.Catches?.FirstOrDefault(r => r.ErrorEquals.Contains(result.StepExecutionErrorCode.Value)) ?? currentStep.Catches?.FirstOrDefault(c => c.ErrorEquals.Contains(ExecutionErrorCode.All.Value));

                    result.IsErrorCaught = @catch != null;
                    if (!workflowRefactorEnabled)
                    {
                        // With the flag off, a matched catch's Next must be a GUID; when nothing
                        // catches the error, Guid.Empty is the target.
                        result.NextStepToExecute = @catch != null ? Guid.Parse(@catch.Next) : Guid.Empty;
                    }
                    else if (currentStep.Next != null && Guid.TryParse(currentStep.Next, out Guid idle))
                    {
                        // With the flag on, a caught error continues at the step's own Next; if
                        // Next is missing or not a GUID, the target is left unset.
                        result.NextStepToExecute = @catch != null ? idle : Guid.Empty;
                    }
                }
            }

            // Only Completed and VersionConflictResolved take the Next link, and Guid.Parse then
            // throws if Next is not a GUID.
            if (!string.IsNullOrWhiteSpace(currentStep.Next))
            {
                // Deciding next step to execute if the previous step was a success
                if (result.Status == WorkflowStepStatus.Completed || result.Status == WorkflowStepStatus.VersionConflictResolved)
                {
                    result.NextStepToExecute = Guid.Parse(currentStep.Next);
                }
            }

            return result;
        }
    }
}
