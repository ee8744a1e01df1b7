/*
 * Keeps workflow statuses and per-step statuses for devices in two in-process lists, each guarded
 * by a lock on the list itself. Workflow records are keyed by workflow and device, and step
 * records by workflow, device and step; add-or-update replaces a matching record rather than
 * adding a second one. Queries copy their matches into a new read-only list under the lock, so
 * later writes do not change a returned list, though the records inside it are shared objects. The
 * scoped completion check also reads workflow definitions from the injected workflow repository to
 * learn each step's scope.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Repositories
{
    [ExcludeFromCodeCoverage]
    internal class InMemoryWorkflowStatusRepository : IWorkflowStatusRepository
    {
        private readonly IWorkflowRepository inMemoryWorkflowRepository;
        /// <summary>
        /// Step records, with at most one per workflow, device and step when they are written
        /// through AddOrUpdateWorkflowStepStatusAsync.
        /// </summary>
        private readonly List<DeviceWorkflowStep> workflowStepStatuses = new List<DeviceWorkflowStep>();
        private readonly List<DeviceWorkflow> workflowStatuses = new List<DeviceWorkflow>();

        public InMemoryWorkflowStatusRepository(IWorkflowRepository inMemoryWorkflowRepository)
        {
            this.inMemoryWorkflowRepository = inMemoryWorkflowRepository;
        }

        public Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(Guid workflowUuid, Guid deviceUuid, string scope = null)
        {
            lock (workflowStepStatuses)
            {
                return Task.FromResult(workflowStepStatuses
                    .Where(x => x.WorkflowUuid == workflowUuid && x.DeviceUuid == deviceUuid)
                    .ToList()
                    .AsReadOnly() as IReadOnlyList<DeviceWorkflowStep>);
            }
        }

        /// <summary>
        /// Matches step ids against the given list and treats contextIdentifier as the device id;
        /// an empty stepUuids yields an empty list. Each record is tested against stepUuids with
        /// Contains, so cost grows with the size of both lists.
        /// </summary>
        public Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(IEnumerable<Guid> stepUuids, Guid contextIdentifier)
        {
            lock (workflowStepStatuses)
            {
                return Task.FromResult(workflowStepStatuses
                    .Where(x => stepUuids.Contains(x.StepUuid) && x.DeviceUuid == contextIdentifier)
                    .ToList()
                    .AsReadOnly() as IReadOnlyList<DeviceWorkflowStep>);
            }
        }

        /// <summary>
        /// Returns null when no record exists for this step and device.
        /// </summary>
        public Task<DeviceWorkflowStep> GetWorkflowStepStatusAsync(Guid stepUuid, Guid contextIdentifier)
        {
            lock (workflowStepStatuses)
            {
                return Task.FromResult(workflowStepStatuses.FirstOrDefault(x => stepUuid == x.StepUuid && x.DeviceUuid == contextIdentifier));
            }
        }

        public Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsByStatusAsync(Guid workflowUuid, Guid deviceUuid, WorkflowStepStatus workflowStepStatus)
        {
            lock (workflowStepStatuses)
            {
                return Task.FromResult(workflowStepStatuses
                    .Where(x => x.WorkflowUuid == workflowUuid && x.DeviceUuid == deviceUuid && x.Status == workflowStepStatus)
                    .ToList()
                    .AsReadOnly() as IReadOnlyList<DeviceWorkflowStep>);
            }
        }

        /// <summary>
        /// The result is true when a matching step record has a status other than Completed, and
        /// false when all of them are Completed or none exist.
        /// </summary>
        public Task<bool> CheckAllStepsInExecutionCompletedAsync(Guid workflowUuid, Guid contextIdentifier, string scope = null)
        {
            lock (workflowStepStatuses)
            {
                if (scope == null)
                {
                    return Task.FromResult(workflowStepStatuses.Any(x => x.WorkflowUuid == workflowUuid && x.DeviceUuid == contextIdentifier && x.Status != WorkflowStepStatus.Completed));
                }
                else
                {
                    // With a scope, this waits synchronously for the workflow definition, joins
                    // its steps to the recorded statuses on StepUuid and keeps only steps of that
                    // scope for this device. Steps with no recorded status drop out of the join
                    // and so never count.
                    return Task.FromResult(
                        (from workflowStep in inMemoryWorkflowRepository.GetWorkflowAsync(workflowUuid).Result.Steps
                         join stepStatus in workflowStepStatuses on workflowStep.StepUuid equals stepStatus.StepUuid
                         select new { workflowStep, stepStatus })
                        .Where(a => a.workflowStep.WorkflowUuid == workflowUuid && a.stepStatus.DeviceUuid == contextIdentifier && a.workflowStep.Scope == scope && a.stepStatus.Status != WorkflowStepStatus.Completed)
                        .Select(a => a.workflowStep)
                        .FirstOrDefault() != null);
                }
            }
        }

        public Task<DeviceWorkflow> GetWorkflowStatusAsync(Guid workflowUuid, Guid deviceUuid)
        {
            lock (workflowStatuses)
            {
                return Task.FromResult(workflowStatuses.FirstOrDefault(x => x.WorkflowUuid == workflowUuid && x.DeviceUuid == deviceUuid));
            }
        }

        public Task<bool> AddOrUpdateWorkflowStatusAsync(DeviceWorkflow deviceWorkflowStatus)
        {
            lock (workflowStatuses)
            {
                var existingDeviceWorkflowStatus = workflowStatuses.FirstOrDefault(x => x.WorkflowUuid == deviceWorkflowStatus.WorkflowUuid && x.DeviceUuid == deviceWorkflowStatus.DeviceUuid);
                if (existingDeviceWorkflowStatus != null)
                {
                    // Remove followed by Add moves the replaced record to the end of the list;
                    // this list is only read through key lookups, so the order has no effect.
                    workflowStatuses.Remove(existingDeviceWorkflowStatus);
                }

                workflowStatuses.Add(deviceWorkflowStatus);
            }

            return Task.FromResult(true);
        }

        public Task<bool> AddOrUpdateWorkflowStepStatusAsync(IReadOnlyList<DeviceWorkflowStep> deviceWorkflowStepStatuses)
        {
            lock (workflowStepStatuses)
            {
                foreach (var deviceWorkflowStep in deviceWorkflowStepStatuses)
                {
                    var existingDeviceWorkflowStepStatus = workflowStepStatuses.FirstOrDefault(x => x.WorkflowUuid == deviceWorkflowStep.WorkflowUuid
                        && x.DeviceUuid == deviceWorkflowStep.DeviceUuid
                        && x.StepUuid == deviceWorkflowStep.StepUuid);
                    if (existingDeviceWorkflowStepStatus != null)
                    {
                        // Carries the stored AttemptedRetryPlan into the incoming record,
                        // overriding any plan the incoming record held. A duplicate key later in
                        // the same input replaces the earlier entry and inherits its plan.
                        deviceWorkflowStep.AttemptedRetryPlan = existingDeviceWorkflowStepStatus.AttemptedRetryPlan;
                        workflowStepStatuses.Remove(existingDeviceWorkflowStepStatus);
                    }

                    workflowStepStatuses.Add(deviceWorkflowStep);
                }
            }

            return Task.FromResult(true);
        }

        public Task<bool> DeleteFullWorkflowStatusAsync(Guid workflowUuid)
        {
            // Removes the workflow's records for every device. The two locks are taken one after
            // the other, so a reader between them can see the workflow status without its steps.
            lock (workflowStepStatuses)
            {
                workflowStepStatuses.RemoveAll(x => x.WorkflowUuid == workflowUuid);
            }

            lock (workflowStatuses)
            {
                workflowStatuses.RemoveAll(x => x.WorkflowUuid == workflowUuid);
            }
            return Task.FromResult(true);
        }
    }
}
