/*
 * Turns the result of one executed workflow step into a saved per-device step record and a
 * published status event, and then queues the step the executor chose next.
 * ProcessExecutionResultAsync builds the record and removes the step from the scheduler for
 * certain statuses. For the other statuses it merges the stored status info into the record, then
 * saves the record and publishes an event. After an optional pause, it marks the next step
 * InProgress unless that step's stored record shows it is already under way. The three
 * Get...Output methods take the context JSON and attach a step's output, chosen next step or
 * branch outputs under that step's name.
 */
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    /// <summary>
    /// This class process execution result and do post step processing
    /// </summary>
    public class ExecutionResultProcessor : IExecutionResultProcessor
    {
        /// <summary>
        /// Maximum length of the status history list. When a stored list already holds 15 or more
        /// entries, index 0 is dropped before the new entry is appended, so a list of 15 stays at
        /// 15.
        /// </summary>
        private const int AdditionalStatusInfoCapacity = 15;
        /// <summary>
        /// Key in StatusInfo.Data whose string value is the JSON-serialized list of earlier
        /// StatusInfo objects for the step.
        /// </summary>
        private const string AdditionalStatusInfo = "AdditionalStatusInfo";
        /// <summary>
        /// Property names written into context JSON: "output" wraps a task result, and "next" wraps
        /// an object whose "name" holds the chosen step.
        /// </summary>
        private const string OutputKey = "output";
        private const string NextKey = "next";
        private const string NameKey = "name";
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        private readonly IScheduler scheduler;
        private readonly IEventPublisher eventPublisher;
        private readonly ILogger<ExecutionResultProcessor> logger;

        /// <summary>
        /// Status set for which removal of step from scheduler should be done
        /// </summary>
        private readonly HashSet<WorkflowStepStatus> schedulerRemovalSet = new HashSet<WorkflowStepStatus>
                                                                                    {
                                                                                        WorkflowStepStatus.Completed,
                                                                                        WorkflowStepStatus.Failed,
                                                                                        WorkflowStepStatus.Blocked,
                                                                                        WorkflowStepStatus.WaitingToBeRetried,
                                                                                        WorkflowStepStatus.VersionConflictResolved
                                                                                    };
        /// <summary>
        /// Despite the name, these are the statuses for which the status-info merge is skipped. Any
        /// other status, for example Failed or WaitingToBeRetried, gets the stored record's status
        /// info merged in before saving.
        /// </summary>
        private readonly HashSet<WorkflowStepStatus> statusUpdateSet = new HashSet<WorkflowStepStatus>
                                                                                    {
                                                                                        WorkflowStepStatus.InProgress,
                                                                                        WorkflowStepStatus.Blocked,
                                                                                        WorkflowStepStatus.Completed,
                                                                                        WorkflowStepStatus.ConditionNotMet,
                                                                                    };
        /// <summary>
        /// Statuses of an already stored next-step record that make ProcessExecutionResultAsync
        /// return InProgress instead of scheduling that step. Failed and Blocked are not listed, so
        /// a next step stored in either state is written as InProgress again.
        /// </summary>
        private readonly HashSet<WorkflowStepStatus> inProgressSet = new HashSet<WorkflowStepStatus>
                                                                                    {
                                                                                        WorkflowStepStatus.InProgress,
                                                                                        WorkflowStepStatus.Completed,
                                                                                        WorkflowStepStatus.VersionConflictResolved,
                                                                                        WorkflowStepStatus.CompletedWithException,
                                                                                        WorkflowStepStatus.WaitingForEvent
                                                                                    };

        /// <summary>
        /// Dependencies are stored as given with no null checks, so a missing one shows up only
        /// when it is first used.
        /// </summary>
        public ExecutionResultProcessor(IWorkflowStatusRepository workflowStatusRepository,
                                        IEventPublisher eventPublisher,
                                        IScheduler scheduler,
                                        ILogger<ExecutionResultProcessor> logger)
        {
            this.workflowStatusRepository = workflowStatusRepository;
            this.eventPublisher = eventPublisher;
            this.scheduler = scheduler;
            this.logger = logger;
        }

        /// <summary>
        /// It takes execution of step and generate device workflow state out of action result, saves it, pass it to events publisher and finally return action result
        /// </summary>
        /// <param name="executionResult"></param>
        /// <param name="stepContext"></param>
        /// <param name="workflow"></param>
        /// <returns></returns>
        public async Task<WorkflowStepExecutionResult> ProcessExecutionResultAsync(WorkflowStepExecutionResult executionResult, StepExecutionContext stepContext, Workflow workflow)
        {
            logger.LogDebug(
                "Processing execution result of step:{StepName} result:{@StepExecutionResult} workflow:{WorkflowUuid} CorrelationId:{CorrelationId}",
                stepContext.StepName, executionResult, stepContext.WorkflowUuid, stepContext.CorrelationId);

            var deviceWorkflowSteps = new List<DeviceWorkflowStep>();
            // Record of the step that just ran, keyed by device (ContextIdentifier), workflow and
            // step. Input is the context data the step received, and NextStepUuid is the step the
            // executor picked.
            var currentStep = new DeviceWorkflowStep
            {
                DeviceUuid = stepContext.ContextIdentifier,
                WorkflowUuid = stepContext.WorkflowUuid,
                StepUuid = stepContext.StepUuid,
                Status = executionResult.Status,
                IsErrorCaught = executionResult.IsErrorCaught,
                ExecutionErrorCode = executionResult.StepExecutionErrorCode,
                Input = stepContext.Data,
                Output = executionResult.Output,
                StepExecutionInfo = executionResult.StepExecutionInfo,
                NextStepUuid = executionResult.NextStepToExecute
            };
            deviceWorkflowSteps.Add(currentStep);

            // Remove step from retry queue if present
            if (schedulerRemovalSet.Contains(executionResult.Status))
            {
                // The scheduler entry is addressed by workflow UUID and step name, and the value
                // RemoveAsync returns is discarded.
                _ = await scheduler.RemoveAsync(stepContext.WorkflowUuid, stepContext.StepName).ConfigureAwait(false);
            }

            // Runs before the save, so the stored record read inside UpdateStatusInfoAsync is
            // still the previous state of this step for this device.
            if (!statusUpdateSet.Contains(currentStep.Status))
            {
                //Update status reason from old step if exists
                await UpdateStatusInfoAsync(currentStep);
            }

            // Persist the action
            await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { currentStep });

            // Publish the event
            await PublishWorkflowStepEventAsync(stepContext.StepName, currentStep.Status, stepContext);

            // The pause comes after the current step is saved and its event published, but before
            // the next step is marked. This call does not return until the whole delay has passed.
            if (executionResult.Delay != default)
            {
                await Task.Delay(executionResult.Delay);
            }

            // Schedule next step
            if (executionResult.NextStepToExecute != null && executionResult.NextStepToExecute != Guid.Empty)
            {
                // Looks up the next step's stored record for this device, so a step that is
                // already in progress or done is not scheduled a second time.
                var nextStepStatus = await workflowStatusRepository.GetWorkflowStepStatusAsync(executionResult.NextStepToExecute.Value, stepContext.ContextIdentifier);
                if (nextStepStatus != null && inProgressSet.Contains(nextStepStatus.Status))
                {
                    logger.LogDebug(
                        "Next step already processed step:{StepUuid} status:{Status} workflow:{WorkflowUuid} ExecutionInfo:{@StepExecutionInfo} CorrelationId:{CorrelationId}",
                        nextStepStatus.StepUuid, nextStepStatus.Status, workflow.WorkflowUuid, nextStepStatus.StepExecutionInfo, stepContext.CorrelationId);

                    // The executor's own result is not returned here. The caller gets InProgress
                    // even when the current step reported Completed.
                    return WorkflowStepExecutionResult.InProgress();
                }
                //Populate and save in progress
                var nextStep = new DeviceWorkflowStep
                {
                    DeviceUuid = stepContext.ContextIdentifier,
                    WorkflowUuid = stepContext.WorkflowUuid,
                    StepUuid = executionResult.NextStepToExecute.Value,
                    Status = WorkflowStepStatus.InProgress,
                    Input = executionResult.Output
                };
                deviceWorkflowSteps.Add(nextStep);
                // Single throws if the next step UUID matches no step or several steps in
                // workflow.Steps. The current step has already been saved and published at that
                // point, but the next step has not.
                var nextStepName = workflow.Steps.Single(s => s.StepUuid == nextStep.StepUuid).StepName;
                // The next step is saved as InProgress with the current step's output as its
                // input, and then an InProgress event is published under the next step's name.
                await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new List<DeviceWorkflowStep> { nextStep });
                await PublishWorkflowStepEventAsync(nextStepName, WorkflowStepStatus.InProgress, stepContext);

                // When the executor points back at the step that just ran, the InProgress record
                // saved above has the same step and device key as the current record. Returning
                // InProgress matches that stored state.
                if (nextStep.StepUuid == currentStep.StepUuid)
                {
                    return WorkflowStepExecutionResult.InProgress();
                }
            }
            // Reached when there is no next step (null or Guid.Empty) or the next step was newly
            // marked. The executor's result is passed back unchanged.
            return executionResult;
        }

        /// <inheritdoc />
        /// <example>
        /// "data": {},
        /// "HelloTask": {
        ///     "output": {}
        /// }
        /// </example>
        public JToken GetTaskOutput(JToken contextData, JToken resultOutput, string stepName)
        {
            // A null context leaves output null. A non-object context such as an array makes
            // JObject.FromObject throw.
            JObject output = null;
            if (contextData != null)
            {
                output = JObject.FromObject(contextData);
            }

            // A blank step name means there is no key to file the output under, so only the
            // context is returned.
            if (string.IsNullOrWhiteSpace(stepName))
            {
                return output;
            }

            // A null resultOutput also returns the context as it is. For example, context
            // {"data":{}}, step "HelloTask" and output {"x":1} give
            // {"data":{},"HelloTask":{"output":{"x":1}}}.
            if (resultOutput != null)
            {
                var stepResult = new JObject(new JProperty(OutputKey, resultOutput));
                if (output == null)
                {
                    output = new JObject(new JProperty(stepName, stepResult));
                }
                else
                {
                    // JObject.Add throws if the context already has a property with this step
                    // name, whereas GetChoiceOutput replaces such an entry.
                    output.Add(stepName, stepResult);
                }
            }

            return output;
        }
        /// <inheritdoc />
        /// <example>
        /// "data": {},
        /// "HelloChoice": {
        ///     "next": {
        ///         "name": "nextStepName"
        ///     }
        /// }
        /// </example>
        public JToken GetChoiceOutput(JToken contextData, string currentStepName, string nextStepName)
        {
            JObject output = null;
            if (contextData != null)
            {
                output = JObject.FromObject(contextData);
            }

            // Both names are required. Without either one there is nothing to record, and the
            // context is returned as converted.
            if (string.IsNullOrWhiteSpace(currentStepName) || string.IsNullOrWhiteSpace(nextStepName))
            {
                return output;
            }

            // With current step "HelloChoice" and next step "Step2", this builds
            // {"next":{"name":"Step2"}}, which is stored under "HelloChoice".
            var choiceResult = new JObject(new JProperty(NextKey, new JObject(new JProperty(NameKey, nextStepName))));
            if (output == null)
            {
                output = new JObject(new JProperty(currentStepName, choiceResult));
            }
            else if (output.ContainsKey(currentStepName))
            {
                // An existing entry under the choice step's name is overwritten, so running the
                // same choice again keeps only the latest decision.
                output[currentStepName] = choiceResult;
            }
            else
            {
                output.Add(currentStepName, choiceResult);
            }

            return output;
        }
        /// <inheritdoc />
        /// <example>
        /// "data": {},
        /// "ParallelTask": [
        ///     {
        ///         "output": {}
        ///     },
        ///     {
        ///         "output": {}
        ///     }
        /// ]
        /// </example>
        public JToken GetParallelOutput(JToken contextData, string stepName, IReadOnlyList<JToken> branchOutputs)
        {
            JObject output = null;
            if (contextData != null)
            {
                output = JObject.FromObject(contextData);
            }

            if (string.IsNullOrWhiteSpace(stepName))
            {
                return output;
            }

            // A null or empty branch list attaches nothing, so the caller gets back the converted
            // context, or null when there was no context.
            if (branchOutputs == null || branchOutputs.Count == 0)
            {
                return output;
            }

            JArray parallel = null;
            // Null branch outputs are skipped, and each remaining one is converted with
            // JObject.FromObject. For branches [{"a":1}, null, {"b":2}], the array becomes
            // [{"a":1},{"b":2}], and branch positions are not kept.
            foreach (var branchOutput in branchOutputs.Where(o => o != null))
            {
                if (parallel == null)
                {
                    parallel = new JArray
                    {
                        JObject.FromObject(branchOutput)
                    };
                }
                else
                {
                    parallel.Add(JObject.FromObject(branchOutput));
                }
            }

            // If every branch output was null, the array is never created and no property is added
            // for the step.
            if (parallel != null)
            {
                var property = new JProperty(stepName, parallel);
                if (output == null)
                {
                    output = new JObject(property);
                }
                else
                {
                    // Adding a property whose name already exists on the context throws, in the
                    // same way as the Add in GetTaskOutput.
                    output.Add(property);
                }
            }
            return output;
        }

        /// <summary>
        /// Loads the stored record for the same step and device and makes sure the new record has a
        /// StepExecutionInfo. It then replaces that record's StatusInfo with the merge of the new
        /// and stored values.
        /// </summary>
        internal async Task UpdateStatusInfoAsync(DeviceWorkflowStep currentStep)
        {
            // May return null when the step has never been saved for this device, in which case
            // the merge sees no old status info.
            var oldDeviceWorkflowStep = await workflowStatusRepository.GetWorkflowStepStatusAsync(currentStep.StepUuid, currentStep.DeviceUuid);

            if (currentStep.StepExecutionInfo == null)
            {
                currentStep.StepExecutionInfo = new StepExecutionInfo();
            }

            currentStep.StepExecutionInfo.StatusInfo = UpdateStatusInfo(currentStep.StepExecutionInfo?.StatusInfo, oldDeviceWorkflowStep?.StepExecutionInfo?.StatusInfo);
        }

        /// <summary>
        /// Merge rules: new null with old present keeps the old one. When both are present, the new
        /// info is appended to the old one's history and the old object is returned, so its
        /// top-level fields stay unchanged. In every other case the new value, possibly null, is
        /// returned.
        /// </summary>
        private static StatusInfo UpdateStatusInfo(StatusInfo newStatusInfo, StatusInfo oldStatusInfo)
        {
            if (newStatusInfo == null && oldStatusInfo != null)
            {
                return oldStatusInfo;
            }
            else if (newStatusInfo != null && oldStatusInfo != null)
            {
                if (oldStatusInfo.Data != null && oldStatusInfo.Data.ContainsKey(AdditionalStatusInfo))
                {
                    // The history lives as a JSON string in a string dictionary, so it is
                    // deserialized, changed and then serialized back.
                    var previousStatusInfoList = JsonConvert.DeserializeObject<List<StatusInfo>>(oldStatusInfo.Data[AdditionalStatusInfo]);
                    // With 15 stored entries, entry 0 is removed and the new one is appended,
                    // leaving 15 with the oldest gone.
                    if (previousStatusInfoList.Count >= AdditionalStatusInfoCapacity)
                    {
                        previousStatusInfoList.RemoveAt(0);
                    }

                    previousStatusInfoList.Add(newStatusInfo);
                    // The old StatusInfo object read from the repository is changed in place, and
                    // it becomes the StatusInfo of the record about to be saved.
                    oldStatusInfo.Data[AdditionalStatusInfo] = JsonConvert.SerializeObject(previousStatusInfoList);
                }
                else
                {
                    // A stored StatusInfo may have no Data dictionary, so one is created before
                    // the first history entry is written.
                    if (oldStatusInfo.Data == null)
                    {
                        oldStatusInfo.Data = new Dictionary<string, string>();
                    }

                    // The else branch ensures the key is absent, so Add cannot hit a duplicate
                    // key. The history starts as a one-item list holding the new info.
                    oldStatusInfo.Data.Add(AdditionalStatusInfo, JsonConvert.SerializeObject(new List<StatusInfo> { newStatusInfo }));
                }

                return oldStatusInfo;
            }

            return newStatusInfo;
        }

        /// <summary>
        /// Maps a step status to its event type and publishes it tagged with workflow, device and
        /// correlation ids. Statuses without a case, such as ConditionNotMet, publish nothing.
        /// </summary>
        private async Task PublishWorkflowStepEventAsync(string stepName, WorkflowStepStatus workflowStepStatus, StepExecutionContext stepExecutionContext)
        {
            switch (workflowStepStatus)
            {
                case WorkflowStepStatus.InProgress:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepInProgressEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.Completed:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepCompletedEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                // A version-conflict resolution is reported with a completed-with-conflicts event
                // rather than a plain completed event.
                case WorkflowStepStatus.VersionConflictResolved:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepCompletedWithConflictsEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.CompletedWithException:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepCompletedWithExceptionEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.Failed:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepFailedEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.Blocked:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepBlockedEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.WaitingForEvent:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepWaitingForEvent(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.WaitingForSchedule:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepWaitingForSchedule(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;

                case WorkflowStepStatus.WaitingToBeRetried:
                    await eventPublisher.PublishWorkflowStepEventAsync(new WorkflowStepWaitingToBeRetried(stepName, stepExecutionContext.WorkflowUuid, stepExecutionContext.ContextIdentifier,
                        stepExecutionContext.CorrelationId)).ConfigureAwait(false);
                    break;
            }
        }
    }
}
