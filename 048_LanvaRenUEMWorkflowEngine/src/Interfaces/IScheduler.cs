namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface that defines basic operations to manage scheduled work.
    /// </summary>
    public interface IScheduler
    {
        /// <summary>
        /// Schedules a work with the provided parameters in the messaging queue.
        /// </summary>
        /// <param name="scheduleMessage"> Message to be scheduled. </param>
        /// <param name="delaySpan">Delay span before scheduling.</param>
        /// <returns> Returns true if scheduling was successful; otherwise, false. </returns>
        Task<bool> ScheduleAsync(IWorkflowStepScheduleMessage scheduleMessage, TimeSpan delaySpan);

        /// <summary>
        /// Removes a scheduled work with the provided parameters from the messaging queue.
        /// </summary>
        /// <param name="workflowUuid"> The workflow GUID to be identified for removal. </param>
        /// <param name="stepName"> The name of the workflow step to be identified for removal. </param>
        /// <returns> Returns true if removing was successful; otherwise, false. </returns>
        Task<bool> RemoveAsync(Guid workflowUuid, string stepName);

        /// <summary>
        /// Removes all scheduled work with the provided parameters from the messaging queue.
        /// </summary>
        /// <param name="workflowUuid"> The workflow GUID to be identified for removal. </param>
        /// <returns> Returns true if removing was successful; otherwise, false. </returns>
        Task<bool> RemoveAsync(Guid workflowUuid);

        /// <summary>
        /// Checks if a work with the provided parameters is scheduled in the messaging queue.
        /// </summary>
        /// <param name="workGuid"> The work GUID to be identified. </param>
        /// <param name="stepName"> The name of the work step step to be identified. </param>
        /// <returns> Returns true if the workflow step is scheduled; otherwise, false. </returns>
        Task<bool> IsStepScheduledAsync(Guid workGuid, string stepName);
    }
}
