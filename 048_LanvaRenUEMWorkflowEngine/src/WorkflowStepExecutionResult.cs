namespace LanvaRen.UEM.WorkflowEngine
{
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Extensions;
    using Entity;
    using Models;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// Provides the result of execution of a step in a workflow.
    /// </summary>
    public class WorkflowStepExecutionResult
    {
        /// <summary>
        /// Gets a value indicating whether the execution of the workflow should proceed. If false, 
        /// processing should end.
        /// </summary>
        public bool Proceed { get; private set; }

        /// <summary>
        /// Gets the name of the event that the engine is waiting on.
        /// </summary>
        public string EventName { get; private set; }

        /// <summary>
        /// Gets the output JSON from the action.
        /// </summary>
        public JToken Output { get; internal set; }

        /// <summary>
        /// Gets the step status.
        /// </summary>
        public WorkflowStepStatus Status { get; private set; }

        /// <summary>
        /// Gets the step to executed, if Results Node is present.
        /// </summary>
        public Guid? NextStepToExecute { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the execution of the workflow should End.
        /// </summary>
        public bool EndWorkflow { get; internal set; }

        /// <summary>
        /// Gets error Code of the failure.
        /// </summary>
        public ExecutionErrorCode StepExecutionErrorCode { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether any error is caught in a step.
        /// </summary>
        public bool IsErrorCaught { get; internal set; }

        /// <summary>
        /// Gets the delay between each task execution.
        /// </summary>
        public TimeSpan Delay { get; internal set; }

        /// <summary>
        /// Gets the extra informations related to a step execution.
        /// This property is useful to disply user friendly message to the user.
        /// The Typical usage would be to provide the extra information in RequeueEntity, BlockedEntity, FailedEntity
        /// based upon the entities we will protect serialize the object and cast the type.
        /// </summary>
        public StepExecutionInfo StepExecutionInfo { get; internal set; }
   
        /// <summary>
        /// Return result of executing next step, and no wait required at all.
        /// </summary>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, in case of no wait.</returns>
        public static WorkflowStepExecutionResult Next(JToken output = null)
        {
            return new WorkflowStepExecutionResult { Proceed = true, Status = WorkflowStepStatus.Completed, Output = output };
        }

        public static WorkflowStepExecutionResult ConditionNotMet(JToken output) 
        {
            return new WorkflowStepExecutionResult { Proceed = true, Status = WorkflowStepStatus.ConditionNotMet, Output = output };
        }

        /// <summary>
        /// Return result of executing next step and request to stop workflow execution.
        /// </summary>
        /// <param name="stepExecutionInfo">Extra informations on why the step blocked.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to block.</returns>
        public static WorkflowStepExecutionResult Block(StepExecutionInfo stepExecutionInfo, JToken output = null)
        {
            return new WorkflowStepExecutionResult { Status = WorkflowStepStatus.Blocked, StepExecutionInfo = stepExecutionInfo };
        }

        /// <summary>
        /// Return result of executing next step and request to stop workflow execution. This can be used if there are no extra 
        /// details to pass to the user, is any required for internal use of workflow engine.
        /// </summary>
        /// <param name="statusCode">Status of the step in a workflow.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to block.</returns>
        public static WorkflowStepExecutionResult Block(WorkflowStepStatusCode statusCode, JToken output = null)
        {
            return new WorkflowStepExecutionResult
            {
                Status = WorkflowStepStatus.Blocked,
                StepExecutionInfo = new StepExecutionInfo { StatusInfo = new StatusInfo { Code = statusCode.GetValue() } },
            };
        }

        /// <summary>
        /// Return result of executing next step and request to stop workflow execution.
        /// </summary>
        /// <param name="stepExecutionInfo">Extra informations on why the step fail.</param>
        /// <param name="stepExecutionErrorCode">ErrorCode of the failure.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to fail.</returns>
        public static WorkflowStepExecutionResult Failed(StepExecutionInfo stepExecutionInfo, ExecutionErrorCode stepExecutionErrorCode, JToken output = null)
        {
            return new WorkflowStepExecutionResult { Status = WorkflowStepStatus.Failed, StepExecutionErrorCode = stepExecutionErrorCode, StepExecutionInfo = stepExecutionInfo };
        }

        /// <summary>
        /// Return result of executing next step and request to stop workflow execution. This can be used if there are no extra 
        /// details to pass to the user, is any required for internal use of workflow engine.
        /// </summary>
        /// <param name="statusCode">Status Code of the step in a workflow.</param>
        /// <param name="stepExecutionErrorCode">ErrorCode of the failure.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to fail.</returns>
        public static WorkflowStepExecutionResult Failed(WorkflowStepStatusCode statusCode, ExecutionErrorCode stepExecutionErrorCode, JToken output = null)
        {
            return new WorkflowStepExecutionResult
            {
                Status = WorkflowStepStatus.Failed,
                StepExecutionErrorCode = stepExecutionErrorCode,
                StepExecutionInfo = new StepExecutionInfo
                {
                    StatusInfo = new StatusInfo { Code = statusCode.GetValue() },
                },
            };
        }

        /// <summary>
        /// Return result of executing next step and wait on event to be raise.
        /// </summary>
        /// <param name="eventName">Event Name to wait for.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, in case of wait.</returns>
        public static WorkflowStepExecutionResult WaitForEvent(string eventName, JToken output = null)
        {
            return new WorkflowStepExecutionResult { EventName = eventName, Status = WorkflowStepStatus.WaitingForEvent };
        }

        /// <summary>
        /// Return result of executing next step and wait for scheduled time slot while last task is processed.
        /// </summary>
        /// <param name="statusCode">The current status of the step.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, in case of wait.</returns>
        public static WorkflowStepExecutionResult WaitingForSchedule(
            WorkflowStepStatusCode statusCode,
            JToken output = null)
        {
            return new WorkflowStepExecutionResult
            {
                Status = WorkflowStepStatus.WaitingForSchedule,
                StepExecutionInfo = new StepExecutionInfo { StatusInfo = new StatusInfo { Code = statusCode.GetValue() } },
            };
        }

        /// <summary>
        /// Return result of when step is waiting for time window to be change.
        /// </summary>
        /// <param name="statusCode">The code to return waiting for time window.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, in case of wait.</returns>
        public static WorkflowStepExecutionResult WaitingForTimeWindow(
            WorkflowStepStatusCode statusCode,
            JToken output = null)
        {
            return new WorkflowStepExecutionResult
            {
                Status = WorkflowStepStatus.WaitingForTimeWindow,
                StepExecutionInfo = new StepExecutionInfo { StatusInfo = new StatusInfo { Code = statusCode.GetValue() } },
            };
        }

        /// <summary>
        /// Return result of composite action step when additional actions is configured and
        /// desired state version conflict is resolved. Same status will repeat to inform that state should be retried.
        /// </summary>
        /// <param name="eventName">Event Name to wait for.</param>
        /// <param name="delay">The timespan to wait before retry.</param>
        /// <returns>Result of executing an activity, in case of wait.</returns>
        public static WorkflowStepExecutionResult WaitingToBeRetried(string eventName, TimeSpan delay)
        {
            return new WorkflowStepExecutionResult { EventName = eventName, Status = WorkflowStepStatus.WaitingToBeRetried, Delay = delay, Proceed = true };
        }

        /// <summary>
        /// Return result of when step is been conflict with the version of desired state in the system.
        /// </summary>
        /// <param name="stepExecutionInfo">Extra informations on why the ignored.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to return when the step is conflicted.</returns>
        public static WorkflowStepExecutionResult CompletedWithConflicts(StepExecutionInfo stepExecutionInfo, JToken output = null)
        {
            return new WorkflowStepExecutionResult { Status = WorkflowStepStatus.VersionConflictResolved, StepExecutionInfo = stepExecutionInfo, Proceed = true };
        }

        /// <summary>
        /// Return result of when step failed due to condition evaluation failure.
        /// </summary>
        /// <param name="stepExecutionInfo">Contains the exception message in ExecutionLogs.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to return when the step failed.</returns>
        public static WorkflowStepExecutionResult FailedWithConditionEvaluationFailure(StepExecutionInfo stepExecutionInfo, JToken output = null)
        {
            return new WorkflowStepExecutionResult { Status = WorkflowStepStatus.ConditionEvaluationFailed, StepExecutionInfo = stepExecutionInfo, Proceed = false, EndWorkflow = true };
        }

        /// <summary>
        /// Return result of executing a step that completed with an exception, and proceed with the workflow.
        /// </summary>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, completed with exception.</returns>
        public static WorkflowStepExecutionResult CompletedWithException(JToken output = null)
        {
            return new WorkflowStepExecutionResult { Proceed = true, Status = WorkflowStepStatus.CompletedWithException, Output = output };
        }

        /// <summary>
        /// Return result of when device nto available in the state.
        /// </summary>
        /// <param name="statusCode"> The status code of the return the result.</param>
        /// <param name="output">Optional JSON to return as part of the state result.</param>
        /// <returns>Result of executing an activity, to fail.</returns>
        public static WorkflowStepExecutionResult ConditionEvaluationBlocked(
            WorkflowStepStatusCode statusCode,
            JToken output = null)
        {
            return new WorkflowStepExecutionResult
            { 
                Status = WorkflowStepStatus.ConditionEvaluationBlocked, 
                StepExecutionInfo = new StepExecutionInfo { StatusInfo = new StatusInfo { Code = statusCode.GetValue() } }, 
                Proceed = false, 
                EndWorkflow = true,
            };
        }

        /// <summary>
        /// Return result to indicate current task is in-progress and execute it on next iteration.
        /// </summary>
        /// <returns>Returns status of task is in-progress and not produce any output parameters.</returns>
        internal static WorkflowStepExecutionResult InProgress()
        {
            return new WorkflowStepExecutionResult { Status = WorkflowStepStatus.InProgress };
        }
    }
}
