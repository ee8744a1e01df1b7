using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine
{
    /// <summary>
    /// WorkflowExecutionResult is a model that holds the workflow execution result after an execution.
    /// It will be usually send to client
    /// </summary>
    public class WorkflowExecutionResult
    {
        /// <summary>
        /// Gets the execution status
        /// </summary>
        public WorkflowStatus Status { get; private set; }

        /// <summary>
        /// Gets the output of the workflow
        /// </summary>
        public JToken Output { get; internal set; }

        /// <summary>
        /// Generates an execution result in progress
        /// </summary>
        /// <returns>Returns the workflow result.</returns>
        public static WorkflowExecutionResult InProgress()
        {
            return new WorkflowExecutionResult { Status = WorkflowStatus.InProgress };
        }

        /// <summary>
        /// Generates a successful completed execution result
        /// </summary>
        /// <param name="output">The optional output to attach</param>
        /// <returns>Returns the workflow result.</returns>
        public static WorkflowExecutionResult Completed(JToken output = null)
        {
            return new WorkflowExecutionResult { Status = WorkflowStatus.Completed, Output = output };
        }

        /// <summary>
        /// Generates a successful completed execution result but with errors
        /// </summary>
        /// <param name="output">the execution output of the last step</param>
        /// <returns>Returns the workflow result.</returns>
        public static WorkflowExecutionResult CompletedWithException(JToken output)
        {
            return new WorkflowExecutionResult { Status = WorkflowStatus.CompletedWithException, Output = output };
        }

        /// <summary>
        /// Generates a non-successful (Failed) execution result
        /// </summary>
        /// <param name="output">The optional output to attach</param>
        /// <returns>Returns the workflow result.</returns>
        public static WorkflowExecutionResult Failed(JToken output = null)
        {
            return new WorkflowExecutionResult { Status = WorkflowStatus.Failed, Output = output };
        }

        /// <summary>
        /// Generates a workflow result that has been "blocked" because one step is waiting for something to finish.
        /// When Workflow is blocked, all other steps will not be executed.
        /// One step waiting example: localoperator is running localproc. 
        /// </summary>
        /// <param name="output">The optional output to attach</param>
        /// <returns>Returns the workflow result.</returns>
        public static WorkflowExecutionResult Blocked(JToken output = null)
        {
            return new WorkflowExecutionResult { Status = WorkflowStatus.Blocked, Output = output };
        }
    }
}
