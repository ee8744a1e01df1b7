namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    using LanvaRen.UEM.WorkflowEngine.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides methods to accumulate and schedule debounced status reporting.
    /// </summary>
    /// <remarks>
    /// This interface streamlines the process of collecting workflow status updates from multiple sources,
    /// ensuring efficient reporting by batching updates per device. Instead of sending status events
    /// individually, it waits for a configurable delay after the last event before sending, reducing
    /// network overhead. This design is inspired by Lodash's <c>debounce</c> method,
    /// integrating debouncing logic with accumulation of events. Users can also decide if they want the
    /// debounced method executed in leading or trailing mode.
    /// </remarks>
    public interface IWorkflowStepStatusReportingScheduler
    {
        /// <summary>
        /// Schedules the workflow step status reporting with the provided details.
        /// </summary>
        /// <param name="scheduleTimerConfiguration">Schedule timer details.</param>
        /// <param name="rescheduleTimerConfiguration">Re-Schedule timer details.</param>
        /// <returns>Task.</returns>
        Task ScheduleWorkflowStepStatusAsync(ScheduleTimerConfiguration scheduleTimerConfiguration, ScheduleTimerConfiguration rescheduleTimerConfiguration = null);

        /// <summary>
        /// Accumulates a single workflow to report for a given device.
        /// </summary>
        /// <remarks>
        /// This method accumulates a single workflow to report for a given device.
        /// The method is thread-safe.
        /// </remarks>
        /// <param name="deviceUuid">The device's unique identifier.</param>
        /// <param name="workflowUuid">The workflow's unique identifier.</param>
        void AccumulateWorkFlowStepReported(Guid deviceUuid, Guid workflowUuid);

        /// <summary>
        /// Accumulates a list of workflows to report for a given device.
        /// </summary>
        /// <remarks>
        /// This method accumulates a list of workflows to report for a given device.
        /// The method is thread-safe.
        /// </remarks>
        /// <param name="deviceUuid">The device's unique identifier.</param>
        /// <param name="workflowUuidList">List of workflow's unique identifier.</param>
        void BulkAccumulateWorkFlowStepReported(Guid deviceUuid, IList<Guid> workflowUuidList);

        /// <summary>
        /// Removes a list of workflows to report for a given device.
        /// </summary>
        /// <remarks>
        /// This method removes a list of workflows being reported for a given device.
        /// The method is thread-safe.
        /// </remarks>
        /// <param name="deviceUuid">The device's unique identifier.</param>
        /// <param name="workflowUuidList">List of workflow's unique identifier.</param>
        void RemoveWorkflowFromStepReport(Guid deviceUuid, IList<Guid> workflowUuidList);

        /// <summary>
        /// Gets the count of workflows to report for a given device.
        /// </summary>
        /// <param name="deviceUuid">The device's unique identifier.</param>
        /// <returns> The count of workflows for provided device. </returns>
        int CountWorkflowListToReportStepStatus(Guid deviceUuid);
    }
}
