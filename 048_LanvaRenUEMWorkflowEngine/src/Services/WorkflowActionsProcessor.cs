/*
 * Runs per-device workflows: starting them, resuming blocked, failed or stuck ones, and deleting
 * them. Each entry point first claims a process-wide key for the device and workflow pair in a
 * static dictionary and loads the workflow definition. It then rewrites step statuses in the
 * status repository and hands execution to the executor through ResumeWorkflowAsync. That method
 * stores the resulting workflow status and publishes the matching event. It frees the key only
 * when there is a result whose status is not InProgress; failures during loading or state
 * preparation free it straight away. The feature flag is read on each call and passed through to
 * the executor.
 */
namespace LanvaRen.UEM.WorkflowEngine.Services
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.CorrelationManager.Correlator;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using Task = System.Threading.Tasks.Task;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
    using WorkflowStepBlockedEvent = LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule.WorkflowStepBlockedEvent;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using EnsureThat;

    /// <inheritdoc cref="IWorkflowActionsProcessor"/>
    internal class WorkflowActionsProcessor : IWorkflowActionsProcessor
    {
        /// <summary>
        /// Substring looked for in InvalidOperationException messages from the executor; a match is
        /// logged as a warning instead of being treated as a failure.
        /// </summary>
        private const string StepProcessedMessage = "already processed by another thread";
        private readonly IWorkflowRepository workflowRepository;
        private readonly IWorkflowExecutor workflowExecutor;
        private readonly IScheduler scheduler;
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        private readonly IEventPublisher eventPublisher;
        private readonly ICorrelatorProvider correlatorProvider;
        private readonly IWorkflowFeatureFlagProvider workflowFeatureFlagProvider;
        private readonly ILogger<WorkflowActionsProcessor> logger;

        /// <summary>
        /// Static, so every instance in the process shares it. It maps the key "device_workflow" to
        /// the UTC time the key was claimed, and it only excludes concurrent runs inside this one
        /// process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DateTime> InProgressWorkflowDictionary = new ();

        public WorkflowActionsProcessor(IWorkflowRepository workflowRepository, IWorkflowExecutor workflowExecutor, IWorkflowStatusRepository workflowStatusRepository, IEventPublisher eventPublisher, IScheduler scheduler, ICorrelatorProvider correlatorProvider, IWorkflowFeatureFlagProvider workflowFeatureFlagProvider, ILogger<WorkflowActionsProcessor> logger)
        {
            this.workflowRepository = workflowRepository;
            this.workflowExecutor = workflowExecutor;
            this.scheduler = scheduler;
            this.workflowStatusRepository = workflowStatusRepository;
            this.eventPublisher = eventPublisher;
            this.correlatorProvider = correlatorProvider;
            this.workflowFeatureFlagProvider = workflowFeatureFlagProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true even when another call already holds the key, so callers cannot tell a
        /// skipped start from a real one. Everything before ResumeWorkflowAsync sits in a try, so a
        /// failure there frees the key; after that point, ResumeWorkflowAsync decides when the key
        /// is freed.
        /// </summary>
        public async Task<bool> StartAsync(Guid workflowUuid, Guid deviceUuid, TriggerSource triggerSource, bool forceRestart)
        {
            logger.LogInformation("Starting workflow:{WorkflowUuid} for device:{DeviceUuid} with the trigger:{TriggerSource}. Force Restart is {ForceRestart}.", workflowUuid, deviceUuid, triggerSource, forceRestart);
            // Another call for the same device and workflow is running, so this one does nothing.
            if (!LockWorkflow(workflowUuid, deviceUuid))
            {
                return true;
            }

            Workflow workflow;
            bool workflowRefactorEnabled;
            try
            {
                workflowRefactorEnabled = await workflowFeatureFlagProvider
                    .IsFeatureEnabled("DesktopWorkflowRefactorFeatueFlag")
                    .ConfigureAwait(false);

                workflow = await workflowRepository.GetWorkflowAsync(workflowUuid);
                // Either leaves an InProgress run as it is or resets the stored status and starts
                // again from the StartAt step.
                await InitializeWorkflowAsync(workflow, deviceUuid, forceRestart);
            }
            catch
            {
                // Without this, the pair would stay claimed and every later Start or Resume call
                // for it would be skipped.
                ReleaseLock(workflowUuid, deviceUuid);
                throw;
            }

            // Outside the try on purpose: ResumeWorkflowAsync records a Failed status and frees
            // the key itself before rethrowing.
            await ResumeWorkflowAsync(workflow, deviceUuid, workflowRefactorEnabled);
            return true;
        }

        public async Task<bool> ResumeBlockedWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
        {
            logger.LogInformation("Resuming the blocked workflow:{workflowUuid}", workflowUuid);
            if (!LockWorkflow(workflowUuid, deviceUuid))
            {
                return true;
            }

            Workflow workflow;
            bool workflowRefactorEnabled;
            try
            {
                workflowRefactorEnabled = await workflowFeatureFlagProvider
                    .IsFeatureEnabled("DesktopWorkflowRefactorFeatueFlag")
                    .ConfigureAwait(false);

                workflow = await workflowRepository.GetWorkflowAsync(workflowUuid);
                // Both blocked step statuses are candidates to restart;
                // UpdateWorkflowToInProgressAsync decides between a resume and a full restart.
                await UpdateWorkflowToInProgressAsync(workflow, deviceUuid, new[] { WorkflowStepStatus.Blocked, WorkflowStepStatus.ConditionEvaluationBlocked });
            }
            catch
            {
                ReleaseLock(workflowUuid, deviceUuid);
                throw;
            }

            await ResumeWorkflowAsync(workflow, deviceUuid, workflowRefactorEnabled);
            return true;
        }

        public async Task<bool> ResumeFailedWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
        {
            logger.LogInformation("Resuming the failed workflow:{workflowUuid}", workflowUuid);
            if (!LockWorkflow(workflowUuid, deviceUuid))
            {
                return true;
            }

            Workflow workflow;
            bool workflowRefactorEnabled;
            try
            {
                workflowRefactorEnabled = await workflowFeatureFlagProvider
                    .IsFeatureEnabled("DesktopWorkflowRefactorFeatueFlag")
                    .ConfigureAwait(false);

                workflow = await workflowRepository.GetWorkflowAsync(workflowUuid);
                // All four failure statuses count as resumable here, including failures during
                // condition evaluation and removal.
                await UpdateWorkflowToInProgressAsync(workflow, deviceUuid, new[] { WorkflowStepStatus.Failed, WorkflowStepStatus.ConditionEvaluationFailed, WorkflowStepStatus.BlockRemovalFailed, WorkflowStepStatus.RemovalFailed });
            }
            catch
            {
                ReleaseLock(workflowUuid, deviceUuid);
                throw;
            }

            await ResumeWorkflowAsync(workflow, deviceUuid, workflowRefactorEnabled);
            return true;
        }

        /// <summary>
        /// Unlike the other entry points, this one does not call ResumeWorkflowAsync directly. On
        /// the success path, the key is only freed if SyncNonFinishedStuckStepsAsync reaches
        /// ResumeWorkflowAsync and it ends in a status other than InProgress.
        /// </summary>
        public async Task<bool> ResumeInProgressWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
        {
            logger.LogInformation("Resuming the stuck in progress workflow:{workflowUuid}", workflowUuid);
            if (!LockWorkflow(workflowUuid, deviceUuid))
            {
                return true;
            }

            try
            {
                var workflowRefactorEnabled = await workflowFeatureFlagProvider
                    .IsFeatureEnabled("DesktopWorkflowRefactorFeatueFlag")
                    .ConfigureAwait(false);

                var workflow = await workflowRepository.GetWorkflowAsync(workflowUuid).ConfigureAwait(false);
                // Order matters: end steps that already finished get their events re-published
                // first, then steps left unfinished without a scheduled job are reset and
                // re-executed.
                await SyncStepsStuckAfterProcessingAsync(workflow, deviceUuid).ConfigureAwait(false);
                await SyncNonFinishedStuckStepsAsync(workflow, deviceUuid, workflowRefactorEnabled).ConfigureAwait(false);
            }
            catch
            {
                ReleaseLock(workflowUuid, deviceUuid);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Also called from SyncNonFinishedStuckStepsAsync, which has already claimed the key. It
        /// does not claim the key itself, so a direct call can free a key claimed elsewhere.
        /// </summary>
        public async Task<bool> ResumeWorkflowAsync(Workflow workflow, Guid deviceUuid, bool workflowRefactorEnabled)
        {
            logger.LogDebug("Resuming the workflow:{workflowUuid}", workflow.WorkflowUuid);
            WorkflowExecutionResult executionResult = null;
            try
            {
                executionResult = await workflowExecutor.ExecuteAsync(workflow, deviceUuid, workflowRefactorEnabled, null);
            }
            catch (InvalidOperationException exception) when (exception.Message.Contains(StepProcessedMessage))
            {
                logger.LogWarning(exception, "Error executing the workflow:{workflowUuid}", workflow.WorkflowUuid);
                return true;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error executing the workflow:{workflowUuid}, setting the status to failed", workflow.WorkflowUuid);
                // A Failed result is set before the rethrow so the finally block stores Failed,
                // publishes WorkflowFailedEvent and frees the key; the exception then reaches the
                // caller.
                executionResult = WorkflowExecutionResult.Failed(null);
                throw;
            }
            finally
            {
                if (executionResult != null)
                {
                    logger.LogDebug("Workflow execution status:{Status} workflow:{WorkflowUuid}", executionResult.Status, workflow.WorkflowUuid);
                    var deviceWorkflow = new DeviceWorkflow
                    {
                        DeviceUuid = deviceUuid,
                        WorkflowUuid = workflow.WorkflowUuid,
                        Status = executionResult.Status,
                    };

                    // Stores the status and publishes the event that matches it, such as
                    // WorkflowCompletedEvent for Completed.
                    await UpdateAndPublishWorkflowStatusAsync(deviceWorkflow);
                    // An InProgress result keeps the key claimed, so later Start or Resume calls
                    // for this pair are skipped until a direct ResumeWorkflowAsync or
                    // DeleteWorkflowAsync frees it.
                    if (executionResult.Status != WorkflowStatus.InProgress)
                    {
                        ReleaseLock(workflow.WorkflowUuid, deviceUuid);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Frees the key before deleting the definition; it does not touch stored statuses or
        /// scheduled jobs.
        /// </summary>
        public Task<bool> DeleteWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
        {
            ReleaseLock(workflowUuid, deviceUuid);
            return workflowRepository.DeleteWorkflowAsync(workflowUuid);
        }

        private string GetWorkflowKey(Guid workflowUuid, Guid deviceUuid)
        {
            // Device first, then workflow, each in the default hyphenated Guid form joined by an
            // underscore; reversing the order gives a different key.
            return $"{deviceUuid}_{workflowUuid}";
        }

        private bool LockWorkflow(Guid workflowUuid, Guid deviceUuid)
        {
            var key = GetWorkflowKey(workflowUuid, deviceUuid);
            // TryAdd is atomic, so among concurrent callers for the same key exactly one gets
            // true.
            if (InProgressWorkflowDictionary.TryAdd(key, DateTime.UtcNow))
            {
                return true;
            }

            // Read only for the log line; if the key was freed in between, timestamp is the
            // default DateTime.
            InProgressWorkflowDictionary.TryGetValue(key, out var timestamp);
            logger.LogDebug("Workflow execution already in progress {WorkflowKey} : {Timestamp}", key, timestamp);
            return false;
        }

        private void ReleaseLock(Guid workflowUuid, Guid deviceUuid)
        {
            var key = GetWorkflowKey(workflowUuid, deviceUuid);
            // TryRemove on a missing key does nothing, so freeing twice or freeing a pair that was
            // never claimed has no effect.
            InProgressWorkflowDictionary.TryRemove(key, out var workflowStart);
            logger.LogDebug("Workflow execution runtime workflow:{key} start:{workflowStart}", key, workflowStart);
        }

        /// <summary>
        /// Collects the stored steps whose status is in the given list, then matches them to
        /// definition steps that have no Scope, meaning they are not nested in another step. The
        /// resume continues only if exactly one such top-level step exists. Example: one top-level
        /// Failed step plus one scoped Failed step gives a count of 1, so the resume proceeds. Two
        /// top-level Failed steps, or none, wipe the stored status and start the workflow again
        /// from StartAt.
        /// </summary>
        private async Task UpdateWorkflowToInProgressAsync(Workflow workflow, Guid deviceUuid, IReadOnlyList<WorkflowStepStatus> workflowStepStatuses)
        {
            var steps = await workflowStatusRepository.GetWorkflowStepsStatusesAsync(workflow.WorkflowUuid, deviceUuid);
            var stepsToExecute = steps.Where(step => workflowStepStatuses.Any(workflowStepStatus => workflowStepStatus == step.Status)).ToList();
            // Lazy query; Count() and Single() each run it again over stepsToExecute.
            var stepToBeUpdated = workflow.Steps.Where(step => stepsToExecute.Any(s => s.StepUuid == step.StepUuid) && string.IsNullOrEmpty(step.Scope));
            if (stepToBeUpdated.Count() != 1)
            {
                logger.LogWarning("Found multiple steps in status:{Statuses} for workflow:{WorkflowUuid}, restarting the workflow", workflowStepStatuses, workflow.WorkflowUuid);
                await workflowStatusRepository.DeleteFullWorkflowStatusAsync(workflow.WorkflowUuid);
                // Called with forceRestart false; it starts from StartAt when the status read back
                // is missing or not InProgress.
                await InitializeWorkflowAsync(workflow, deviceUuid, false);
                return;
            }

            var stepToStartExecution = stepToBeUpdated.Single();
            // Every matched step, scoped ones included, goes back to NotEvaluated; only the single
            // top-level step is marked InProgress to resume from.
            stepsToExecute.ForEach(step => { step.Status = WorkflowStepStatus.NotEvaluated; });
            stepsToExecute.First(step => step.StepUuid == stepToStartExecution.StepUuid).Status = WorkflowStepStatus.InProgress;

            logger.LogDebug("Updating steps:{WorkflowSteps} with {WorkflowStepStatuses} status to in progress for workflow:{WorkflowUuid}", string.Join(",", stepsToExecute?.Select(x => x?.StepUuid)), workflowStepStatuses, workflow.WorkflowUuid);

            // Assumed to exist, because matched step statuses were found for this workflow and
            // device.
            var deviceWorkflow = await workflowStatusRepository.GetWorkflowStatusAsync(workflow.WorkflowUuid, deviceUuid);
            deviceWorkflow.Status = WorkflowStatus.InProgress;
            // The workflow status is written before the step statuses, and both events are
            // published only after both writes.
            await workflowStatusRepository.AddOrUpdateWorkflowStatusAsync(deviceWorkflow);
            await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(stepsToExecute);
            var workflowInProgressEvent = new WorkflowInProgressEvent(workflow.WorkflowUuid, deviceUuid, correlatorProvider.Correlator.CorrelationId);
            await eventPublisher.PublishWorkflowEventAsync(workflowInProgressEvent);
            var workflowStepInProgressEvent = new WorkflowStepInProgressEvent(stepToStartExecution.StepName, workflow.WorkflowUuid, deviceUuid, correlatorProvider.Correlator.CorrelationId);
            await eventPublisher.PublishWorkflowStepEventAsync(workflowStepInProgressEvent);
        }

        /// <summary>
        /// There are three cases. With no stored status, a fresh InProgress run is created. With a
        /// stored status and either forceRestart or a status other than InProgress, scheduled jobs
        /// and stored statuses are removed and a fresh run is created. With an InProgress status
        /// and no force, the stored status is returned unchanged. Callers ignore the return value.
        /// </summary>
        private async Task<DeviceWorkflow> InitializeWorkflowAsync(Workflow workflow, Guid deviceUuid, bool forceRestart)
        {
            var deviceWorkflow = await workflowStatusRepository.GetWorkflowStatusAsync(workflow.WorkflowUuid, deviceUuid);

            logger.LogDebug("Status for Workflow:{WorkflowUuid} is {WorkflowStatus}", workflow.WorkflowUuid, deviceWorkflow?.Status);
            var shouldStartWorkflow = false;
            if (deviceWorkflow != null)
            {
                if (forceRestart || ShouldRestartWorkflow(deviceWorkflow.Status))
                {
                    logger.LogInformation("Restarting Workflow Execution. Force Restart value - {ForceRestart}, current workflow status:{WorkflowStatus} workflow:{WorkflowUuid}", forceRestart, deviceWorkflow.Status, workflow.WorkflowUuid);
                    shouldStartWorkflow = true;
                    // Scheduled jobs and stored statuses are removed by workflow UUID alone, with
                    // no device in the call.
                    await scheduler.RemoveAsync(workflow.WorkflowUuid);
                    await workflowStatusRepository.DeleteFullWorkflowStatusAsync(workflow.WorkflowUuid);
                }
            }

            if (deviceWorkflow == null || shouldStartWorkflow)
            {
                // SingleOrDefault only affects the log; the Single call below throws if StartAt
                // does not match exactly one step, after the workflow status has already been
                // written.
                logger.LogDebug("Initializing the workflow:{WorkflowUuid} with the first step {Step} to execute.", workflow.WorkflowUuid, workflow.Steps.SingleOrDefault(s => s.StepUuid == workflow.StartAt));
                deviceWorkflow = new DeviceWorkflow
                {
                    DeviceUuid = deviceUuid,
                    WorkflowUuid = workflow.WorkflowUuid,
                    Status = WorkflowStatus.InProgress,
                };

                // Writes the InProgress workflow status and publishes WorkflowInProgressEvent
                // before the first step record exists.
                await UpdateAndPublishWorkflowStatusAsync(deviceWorkflow);

                var firstStep = new DeviceWorkflowStep
                {
                    DeviceUuid = deviceUuid,
                    WorkflowUuid = workflow.WorkflowUuid,
                    StepUuid = workflow.StartAt,
                    Status = WorkflowStepStatus.InProgress,
                };
                // Only the StartAt step gets a status row; the other steps have none until the
                // executor reaches them.
                await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { firstStep });
                var workflowStepInProgressEvent = new WorkflowStepInProgressEvent(workflow.Steps.Single(s => s.StepUuid == workflow.StartAt).StepName, workflow.WorkflowUuid, deviceUuid, correlatorProvider.Correlator.CorrelationId);
                await eventPublisher.PublishWorkflowStepEventAsync(workflowStepInProgressEvent);
            }

            return deviceWorkflow;
        }

        private bool ShouldRestartWorkflow(WorkflowStatus status)
        {
            // Any status other than InProgress, such as Completed, Failed or Blocked, makes a
            // start reset the run.
            return status != WorkflowStatus.InProgress;
        }

        private async Task UpdateAndPublishWorkflowStatusAsync(DeviceWorkflow deviceWorkFlow)
        {
            await workflowStatusRepository.AddOrUpdateWorkflowStatusAsync(deviceWorkFlow);
            await PublishWorkflowEventAsync(deviceWorkFlow);
        }

        /// <summary>
        /// Five statuses map to events; any other value throws, after
        /// UpdateAndPublishWorkflowStatusAsync has already stored it.
        /// </summary>
        private Task PublishWorkflowEventAsync(DeviceWorkflow deviceWorkFlow)
        {
            switch (deviceWorkFlow.Status)
            {
                case WorkflowStatus.InProgress:
                    return eventPublisher.PublishWorkflowEventAsync(new WorkflowInProgressEvent(deviceWorkFlow.WorkflowUuid, deviceWorkFlow.DeviceUuid, correlatorProvider.Correlator.CorrelationId));
                case WorkflowStatus.Completed:
                    return eventPublisher.PublishWorkflowEventAsync(new WorkflowCompletedEvent(deviceWorkFlow.WorkflowUuid, deviceWorkFlow.DeviceUuid, correlatorProvider.Correlator.CorrelationId));
                case WorkflowStatus.CompletedWithException:
                    return eventPublisher.PublishWorkflowEventAsync(new WorkflowCompletedWithExceptionEvent(deviceWorkFlow.WorkflowUuid, deviceWorkFlow.DeviceUuid, correlatorProvider.Correlator.CorrelationId));
                case WorkflowStatus.Failed:
                    return eventPublisher.PublishWorkflowEventAsync(new WorkflowFailedEvent(deviceWorkFlow.WorkflowUuid, deviceWorkFlow.DeviceUuid, correlatorProvider.Correlator.CorrelationId));
                case WorkflowStatus.Blocked:
                    return eventPublisher.PublishWorkflowEventAsync(new WorkflowBlockedEvent(deviceWorkFlow.WorkflowUuid, deviceWorkFlow.DeviceUuid, correlatorProvider.Correlator.CorrelationId));
                default:
                    throw new ArgumentOutOfRangeException(nameof(deviceWorkFlow.Status), deviceWorkFlow.Status, null);
            }
        }

        /// <summary>
        /// Looks at steps stored as InProgress, WaitingForEvent, WaitingToBeRetried or
        /// WaitingForTimeWindow. Only Task and Choice steps with no job in the scheduler count as
        /// stuck. Each stuck step is forced to InProgress; a scoped one, together with its
        /// enclosing step, is then reset to NotEvaluated. If any step was stuck, the workflow is
        /// resumed once after the loop.
        /// </summary>
        private async Task SyncNonFinishedStuckStepsAsync(Workflow workflow, Guid contextIdentifier, bool workflowRefactorEnabled)
        {
            var stepStatusesToRetry = new List<WorkflowStepStatus>
            {
                WorkflowStepStatus.InProgress,
                WorkflowStepStatus.WaitingForEvent,
                WorkflowStepStatus.WaitingToBeRetried,
                WorkflowStepStatus.WaitingForTimeWindow,
            };

            var stepDetails = await workflowStatusRepository.GetWorkflowStepsStatusesAsync(workflow.WorkflowUuid, contextIdentifier).ConfigureAwait(false);
            // Lazy query; it is enumerated by the structured log call and again by the foreach.
            var stepsToRetry = stepDetails.Where(s => stepStatusesToRetry.Contains(s.Status));

            var resumeWorkflow = false;
            logger.LogDebug("workflow:{WorkflowUuid} steps available to restart:{@steps}", workflow.WorkflowUuid, stepsToRetry);
            foreach (var step in stepsToRetry)
            {
                // Single throws if a stored status refers to a step that is not in the definition.
                var workflowStep = workflow.Steps.Single(s => s.StepUuid == step.StepUuid);
                if (workflowStep.Type == StateType.Task || workflowStep.Type == StateType.Choice)
                {
                    // A step with a scheduled job is still expected to run, so it is left alone.
                    if (false == await scheduler.IsStepScheduledAsync(workflow.WorkflowUuid, workflowStep.StepName))
                    {
                        logger.LogDebug("Syncing non finished stuck step in workflow:{workflowUuid} step name:{stepName} status:{status}", workflow.WorkflowUuid, workflowStep.StepName, step.Status);

                        if (step.Status != WorkflowStepStatus.InProgress)
                        {
                            // Written before the scope handling, so a scoped step briefly holds
                            // InProgress until the re-read below overwrites it.
                            step.Status = WorkflowStepStatus.InProgress;
                            await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { step }).ConfigureAwait(false);
                        }

                        if (!string.IsNullOrEmpty(workflowStep.Scope))
                        {
                            // Scope holds the enclosing step's UUID as a string; Guid.Parse throws
                            // if it is malformed.
                            var branch = workflow.Steps.Single(s => s.StepUuid == Guid.Parse(workflowStep.Scope));
                            // Re-read so the InProgress write above is the value that gets
                            // replaced.
                            var stepsToCheck = (await workflowStatusRepository.GetWorkflowStepsStatusesAsync(new List<Guid> { workflowStep.StepUuid, branch.StepUuid }, contextIdentifier).ConfigureAwait(false));
                            var branchStatus = stepsToCheck.Single(s => s.StepUuid == branch.StepUuid);
                            var currentStatus = stepsToCheck.Single(s => s.StepUuid == workflowStep.StepUuid);
                            logger.LogDebug("Setting parallel step status in workflow:{workflowUuid} branch name:{branchName} branch status:{branchStatus} step status:{stepStatus}", workflow.WorkflowUuid, branch.StepName, branchStatus.Status, currentStatus.Status);
                            // Both the step and its enclosing step return to NotEvaluated, so
                            // neither is counted as running when the workflow resumes.
                            currentStatus.Status = WorkflowStepStatus.NotEvaluated;
                            branchStatus.Status = WorkflowStepStatus.NotEvaluated;
                            await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { currentStatus, branchStatus }).ConfigureAwait(false);
                        }

                        resumeWorkflow = true;
                    }
                }
            }

            if (resumeWorkflow)
            {
                logger.LogInformation("Resuming the stuck in progress workflow:{WorkflowUuid}, {contextIdentifier}", workflow.WorkflowUuid, contextIdentifier);
                // This call may free the key that ResumeInProgressWorkflowAsync claimed.
                await ResumeWorkflowAsync(workflow, contextIdentifier, workflowRefactorEnabled).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// For each end Task step whose stored status is Completed, Failed or Blocked, publishes
        /// the matching step event again. Steps with no stored status are skipped. Scoped end steps
        /// are skipped unless their enclosing step is still InProgress.
        /// </summary>
        private async Task SyncStepsStuckAfterProcessingAsync(Workflow workflow, Guid contextIdentifier)
        {
            var lastSteps = workflow.Steps.Where(s => s.End && s.Type == StateType.Task);

            foreach (var lastStep in lastSteps)
            {
                var workflowStepStatus = await workflowStatusRepository.GetWorkflowStepStatusAsync(lastStep.StepUuid, contextIdentifier).ConfigureAwait(false);

                if (workflowStepStatus != null)
                {
                    // Other statuses, including the in-progress and waiting ones, are left to
                    // SyncNonFinishedStuckStepsAsync.
                    if (workflowStepStatus.Status == WorkflowStepStatus.Completed || workflowStepStatus.Status == WorkflowStepStatus.Failed || workflowStepStatus.Status == WorkflowStepStatus.Blocked)
                    {
                        if (!string.IsNullOrEmpty(lastStep.Scope))
                        {
                            // step is in a parallel execute scenario, only a branch still in progress needs the event
                            var scopeStep = await workflowStatusRepository.GetWorkflowStepStatusAsync(Guid.Parse(lastStep.Scope), contextIdentifier).ConfigureAwait(false);
                            if (scopeStep.Status != WorkflowStepStatus.InProgress)
                            {
                                continue;
                            }
                        }

                        if (workflowStepStatus.Status == WorkflowStepStatus.Completed)
                        {
                            logger.LogDebug("Syncing completed step:{StepName} {StepUUID}, for workflow:{WorkflowUuid} {contextIdentifier}", lastStep.StepName, lastStep.StepUuid, workflow.WorkflowUuid, contextIdentifier);
                            await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepSuccessEvent(lastStep.StepName, workflow.WorkflowUuid, contextIdentifier, correlatorProvider.Correlator.CorrelationId)).ConfigureAwait(false);
                        }
                        else if (workflowStepStatus.Status == WorkflowStepStatus.Failed)
                        {
                            logger.LogDebug("Syncing failed step : {StepName} {StepUUID}, for workflow:{WorkflowUuid} {contextIdentifier}", lastStep.StepName, lastStep.StepUuid, workflow.WorkflowUuid, contextIdentifier);
                            // The failure event carries the stored execution info and error code
                            // rather than fresh values.
                            await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepFailureEvent(lastStep.StepName, workflow.WorkflowUuid, contextIdentifier, workflowStepStatus.StepExecutionInfo, correlatorProvider.Correlator.CorrelationId, workflowStepStatus.ExecutionErrorCode)).ConfigureAwait(false);
                        }
                        else if (workflowStepStatus.Status == WorkflowStepStatus.Blocked)
                        {
                            logger.LogDebug("Syncing blocked step : {StepName} {StepUUID}, for workflow:{WorkflowUuid} {contextIdentifier}", lastStep.StepName, lastStep.StepUuid, workflow.WorkflowUuid, contextIdentifier);
                            // WorkflowStepBlockedEvent here is the Schedule type named by the
                            // using alias at the top.
                            await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepBlockedEvent(lastStep.StepName, workflow.WorkflowUuid, contextIdentifier, workflowStepStatus.StepExecutionInfo, correlatorProvider.Correlator.CorrelationId)).ConfigureAwait(false);
                        }
                    }
                }
            }
        }
    }
}
