/*
 * Batches workflow step-status reports on a timer: callers register workflow UUIDs against a
 * device, and each timer tick reads the registered workflows' statuses from the repository and
 * sends them through the reporter in one call. The registry and the lock are static, so every
 * instance shares them. While the timer is not running, adds, removes and ticks clear the registry
 * instead of using it, so registrations only accumulate after ScheduleWorkflowStepStatusAsync has
 * started the timer. Entries leave the registry after a successful report or an explicit removal.
 */
namespace LanvaRen.UEM.WorkflowEngine.Services
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using LanvaRen.UEM.WorkflowEngine.Models;
    using LanvaRen.UEM.WorkflowEngine.Repositories;

    using global::Microsoft.Extensions.Logging;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using Task = System.Threading.Tasks.Task;

    internal class WorkflowStepStatusReportingScheduler : IWorkflowStepStatusReportingScheduler
    {
        /// <summary>
        /// Written into the Operation of every workflow status built for a tick.
        /// </summary>
        private const string Operation = "Update";
        /// <summary>
        /// Serialises tick handling across all instances so two ticks do not read and remove the
        /// same entries at the same time.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(1);
        /// <summary>
        /// Maps workflow UUID to device UUID; because entries are added with TryAdd, the first
        /// device recorded for a workflow stays until the entry is removed.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, Guid> WorkflowStepStatuses = new ConcurrentDictionary<Guid, Guid>();

        private readonly IWorkflowStatusReporter workflowStepStatusReporter;
        private readonly IWorkflowStepStatusRepository workflowStepStatusRepository;
        private readonly IScheduleTimerTask timer;
        private readonly ILogger<WorkflowStepStatusReportingScheduler> logger;

        public WorkflowStepStatusReportingScheduler(
            IWorkflowStatusReporter workflowStepStatusReporter,
            IWorkflowStepStatusRepository workflowStepStatusRepository, IScheduleTimerTask timer,
            ILogger<WorkflowStepStatusReportingScheduler> logger)
        {
            this.workflowStepStatusReporter = workflowStepStatusReporter;
            this.workflowStepStatusRepository = workflowStepStatusRepository;
            this.timer = timer;
            this.logger = logger;
        }

        public async Task ScheduleWorkflowStepStatusAsync(ScheduleTimerConfiguration scheduleTimerConfiguration, ScheduleTimerConfiguration rescheduleTimerConfiguration = null)
        {
            if (scheduleTimerConfiguration is null && rescheduleTimerConfiguration is null)
            {
                logger.LogWarning("Schedule timer configuration is not available, exiting without scheduling the step status reporting.");
                return;
            }

            // The reschedule configuration wins when both are given.
            var updatedConfig = rescheduleTimerConfiguration ?? scheduleTimerConfiguration;
            // Interval 0 stops the timer; a negative interval matches neither branch and leaves
            // the timer as it is.
            if (updatedConfig.Interval == 0)
            {
                logger.LogInformation("Stopping the step status reporting");
                await this.timer.StopTimerAsync().ConfigureAwait(false);
            }
            else if (updatedConfig.Interval > 0)
            {
                // A changed configuration restarts the timer with the new settings; an unchanged
                // one only starts the timer when it is not already running, so repeated calls with
                // the same settings do nothing.
                if (IsWorkflowStepStatusReportIntervalChanged(scheduleTimerConfiguration, rescheduleTimerConfiguration))
                {
                    logger.LogInformation("Rescheduling ReportWorkflowStepStatusAsync for bulk status reporting with {interval}", updatedConfig.Interval);
                    await this.timer.RescheduleTimerAsync(updatedConfig, ReportWorkflowStepStatusAsync).ConfigureAwait(false);
                }
                else if (!this.timer.IsTimerRunning())
                {
                    logger.LogInformation("Scheduling ReportWorkflowStepStatusAsync for bulk status reporting with {interval}", updatedConfig.Interval);
                    await this.timer.ScheduleTimerAsync(updatedConfig, ReportWorkflowStepStatusAsync).ConfigureAwait(false);
                }
            }
        }

        /// <inheritdoc></inheritdoc>
        public void AccumulateWorkFlowStepReported(Guid deviceUuid, Guid workflowUuid)
        {
            try
            {
                // Without a running timer no tick would report the entry, so the registry is
                // emptied instead of growing.
                if (!this.timer.IsTimerRunning())
                {
                    WorkflowStepStatuses.Clear();
                }
                else
                {
                    logger.LogDebug("Adding workflow to selective status WorkflowUuid:{WorkflowUuid}.", workflowUuid);
                    // TryAdd ignores a workflow that is already registered, leaving its first
                    // device in place.
                    WorkflowStepStatuses.TryAdd(workflowUuid, deviceUuid);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown to the caller.
                logger.LogError(ex, "Failed Accumulating status for {WorkflowUuid} device {DeviceUuid}.", workflowUuid, deviceUuid);
            }
        }

        public void BulkAccumulateWorkFlowStepReported(Guid deviceUuid, IList<Guid> workflowUuidList)
        {
            // A stopped timer clears the registry once here; otherwise each workflow goes through
            // AccumulateWorkFlowStepReported, which repeats the timer check per item.
            if (!this.timer.IsTimerRunning())
            {
                WorkflowStepStatuses.Clear();
            }
            else
            {
                foreach (var workflowUuid in workflowUuidList)
                {
                    AccumulateWorkFlowStepReported(deviceUuid, workflowUuid);
                }
            }
        }

        /// <inheritdoc></inheritdoc>
        public void RemoveWorkflowFromStepReport(Guid deviceUuid, IList<Guid> workflowUuidList)
        {
            try
            {
                if (!this.timer.IsTimerRunning())
                {
                    WorkflowStepStatuses.Clear();
                }
                else
                {
                    foreach (var workflowUuid in workflowUuidList)
                    {
                        logger.LogDebug("Removing workflow from selective status WorkflowUuid:{WorkflowUuid}.", workflowUuid);

                        // A workflow that was never registered, or that a tick already reported
                        // and removed, makes TryRemove fail and is logged as an error.
                        if (!WorkflowStepStatuses.TryRemove(workflowUuid, out _))
                        {
                            logger.LogError("Failed to remove already reported workflow status from step status reporting for {WorkflowUuid} device {DeviceUuid}.", workflowUuid, deviceUuid);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed remove already reported workflow status from step status reporting for {WorkflowUuid} device {DeviceUuid}.", workflowUuidList, deviceUuid);
            }
        }

        public int CountWorkflowListToReportStepStatus(Guid deviceUuid)
        {
            // Counts every registered workflow, whichever device it was recorded against.
            var workflowList = WorkflowStepStatuses.ToList();
            return workflowList.Count();
        }

        /// <summary>
        /// Timer callback passed to ScheduleTimerAsync and RescheduleTimerAsync; it reports
        /// everything registered so far and then drops those entries.
        /// </summary>
        private async Task ReportWorkflowStepStatusAsync()
        {
            try
            {
                // Held until the finally block, so a tick that overlaps a running one waits
                // instead of running alongside it.
                await LockObject.WaitAsync().ConfigureAwait(false);

                if (!this.timer.IsTimerRunning())
                {
                    WorkflowStepStatuses.Clear();
                }
                else
                {
                    if (WorkflowStepStatuses.Count > 0)
                    {
                        // ConcurrentDictionary.Keys returns a snapshot, so workflows registered
                        // while this report is in flight are not in it and stay for the next tick.
                        var reportedWorkflowUuids = WorkflowStepStatuses.Keys;
                        var workflowList = await BuildWorkflowStepStatusAsync(reportedWorkflowUuids).ConfigureAwait(false);
                        logger.LogDebug(
                            "Sending SendWorkflowStepStatusAsync for bulk status reporting {WorkflowUuids}.",
                            WorkflowStepStatuses.FirstOrDefault().Value);

                        // One call carries all registered workflows and is tagged with the device
                        // of whichever entry comes first in enumeration.
                        await this.workflowStepStatusReporter.ReportWorkflowStepStatusAsync(WorkflowStepStatuses.FirstOrDefault().Value, workflowList).ConfigureAwait(false);

                        // Entries are removed only after the reporter returns; if building or
                        // sending throws, they stay registered and are picked up again on the next
                        // tick.
                        foreach (var reportedWorkflowUuid in reportedWorkflowUuids)
                        {
                            WorkflowStepStatuses.TryRemove(reportedWorkflowUuid, out _);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(
                    ex,
                    "Failed Sending status for bulk status reporting {WorkflowUuids}.",
                    WorkflowStepStatuses.Values.FirstOrDefault());
            }
            finally
            {
                LockObject.Release();
            }
        }

        /// <summary>
        /// Fetches current statuses for the given UUIDs from the repository and marks each as an
        /// Update operation before returning that same list.
        /// </summary>
        private async Task<List<WorkflowStatusReportingModel>> BuildWorkflowStepStatusAsync(ICollection<Guid> workflowUuidList)
        {
            logger.LogDebug(
                "BuildWorkflowStepStatusAsync for bulk status reporting {WorkflowUuids}.",
                workflowUuidList);

            var workflowStatus =
                await this.workflowStepStatusRepository.GetWorkflowStatusAsync(workflowUuidList).ConfigureAwait(false);

            foreach (var workflow in workflowStatus)
            {
                workflow.Operation = Operation;
            }

            return workflowStatus;
        }

        private bool IsWorkflowStepStatusReportIntervalChanged(ScheduleTimerConfiguration oldConfiguration, ScheduleTimerConfiguration newConfiguration)
        {
            // No reschedule configuration means nothing changed; a reschedule configuration with
            // no original counts as a change.
            if (newConfiguration is null)
            {
                return false;
            }

            if (oldConfiguration is null)
            {
                return true;
            }

            // Any difference in interval, interval unit or random range bounds counts as a change;
            // for example old Interval 5 against new Interval 10 returns true and leads to
            // RescheduleTimerAsync.
            return oldConfiguration.Interval != newConfiguration.Interval
                    || oldConfiguration.RecurrenceIntervalUnit != newConfiguration.RecurrenceIntervalUnit
                    || oldConfiguration.RandomValueRangeStart != newConfiguration.RandomValueRangeStart
                    || oldConfiguration.RandomValueRangeEnd != newConfiguration.RandomValueRangeEnd;
        }
    }
}
