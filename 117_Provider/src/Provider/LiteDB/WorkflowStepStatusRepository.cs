/*
 * Reads workflow and step execution records from storage and builds engine and reporting models
 * from them. Each method opens its own storage context, turns the requested Guids into strings to
 * match stored ids, and queries the repositories. It then builds the result in memory before the
 * context is disposed. Missing or unparsable stored values fall back to defaults: Failed for a
 * status, Guid.Empty for an id and the current UTC time for an unset timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Repositories;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Models;
using Core.Model;
using WorkflowStatusReportingModel = LanvaRen.UEM.WorkflowEngine.Models.WorkflowStatusReportingModel;
using WorkflowStepStatusReportingModel = LanvaRen.UEM.WorkflowEngine.Models.WorkflowStepStatusReportingModel;

namespace Provider.LiteDB
{
    using Storage.Common;
    using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;
    using WorkflowStepStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus;
    public class WorkflowStepStatusRepository : IWorkflowStepStatusRepository
    {
        private readonly IDbContext dbContext;

        public WorkflowStepStatusRepository(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<List<DeviceWorkflowStep>> GetWorkflowStepStatusesAsync(ICollection<Guid> stepUuids)
        {
            HashSet<string> stepUuidStrings;

            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Stored step ids are strings, so the requested Guids are converted once into a
                // set used by the Contains check in the filter.
                stepUuidStrings = stepUuids.Select(uuid => uuid.ToString()).ToHashSet();

                // Each stored row becomes a DeviceWorkflowStep. An id that does not parse becomes
                // Guid.Empty, and a status name that does not parse as WorkflowStepStatus becomes
                // Failed. A MinValue timestamp becomes the current UTC time. An empty error code
                // gives a null ExecutionErrorCode instead of a lookup.
                var stepStatuses = (await storageContext.WorkflowStepStatusRepository.GetManyAsync(status => stepUuidStrings.Contains(status.StepUuid)).ConfigureAwait(false)).Select(status => new DeviceWorkflowStep()
                {
                    StepUuid = Guid.TryParse(status.StepUuid, out var result) ? result : Guid.Empty,
                    Status = Enum.TryParse<WorkflowStepStatus>(status.Status, out var workflowStepStatusResult) ? workflowStepStatusResult : WorkflowStepStatus.Failed,
                    StepExecutionInfo = new StepExecutionInfo
                    {
                        StatusInfo = status.StepStatusInfo?.GetStatusInfo(),
                    },
                    LastModifiedOn = status.LastModifiedOn == DateTime.MinValue ? DateTime.UtcNow : status.LastModifiedOn.ToUniversalTime(),
                    NextStepUuid = status.NextStepUuid,
                    ExecutionErrorCode = !string.IsNullOrEmpty(status.ExecutionErrorCode) ? ExecutionErrorCode.FromValue(status.ExecutionErrorCode) : null,
                    IsErrorCaught = status.IsErrorCaught,
                    ReportedAt = status.ReportedAt
                }).ToList();

                // Requested ids with no stored row are absent from the result, so the list can be
                // shorter than the input.
                return stepStatuses;
            }
        }

        public async Task<List<WorkflowStatusReportingModel>> GetWorkflowStatusAsync(ICollection<Guid> workflowUuids)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var workflowUuidStringSet = workflowUuids.Select(wf => wf.ToString()).ToHashSet();

                // Workflows and their status rows are loaded by separate queries and joined in
                // memory below.
                var workflows = (await storageContext.WorkflowRepository.GetManyAsync(wf => workflowUuidStringSet.Contains(wf.Uuid))).ToList();
                var statuses = (await storageContext.WorkflowStatusRepository.GetManyAsync(s => workflowUuidStringSet.Contains(s.WorkflowUuid))).ToList();

                // This is an inner join on the workflow id. A workflow with no status row is left
                // out, and one with several status rows yields one entry per row. Steps starts
                // empty and is filled by the loop at the end.
                var workflowList = (from wf in workflows
                                    from wfs in statuses.Where(s => s.WorkflowUuid == wf.Uuid)
                                    select new WorkflowStatusReportingModel()
                                    {
                                        WorkflowUuid = wf.Uuid,
                                        WorkflowName = wf.Name,
                                        Version = wf.Version,
                                        Status = wfs.Status,
                                        WorkflowType = wf.Type,
                                        LastModifiedOn = wfs.LastModifiedOn == DateTime.MinValue ? DateTime.UtcNow : wfs.LastModifiedOn.ToUniversalTime(),
                                        Steps = new List<WorkflowStepStatusReportingModel>()
                                    }).ToList();

                var workflowSteps = (await storageContext.WorkflowStepRepository.GetManyAsync(wfs => workflowUuidStringSet.Contains(wfs.WorkflowUuid))).ToList();
                var stepUuidStringSet = workflowSteps.Select(wfs => wfs.Uuid.ToString()).ToHashSet();
                var workflowStepsStatuses = (await storageContext.WorkflowStepStatusRepository.GetManyAsync(wfss => stepUuidStringSet.Contains(wfss.StepUuid))).ToList();

                // This is a left join. DefaultIfEmpty gives a step with no status row an empty
                // WorkflowStepStatusModel, and an empty Status is reported as Failed. NextStep
                // resolves the next step's id to a name among the loaded steps, so it is null when
                // that step is not among them.
                var steps = (from wfs in workflowSteps
                             from wfss in workflowStepsStatuses.Where(s => s.StepUuid == wfs.Uuid).DefaultIfEmpty(new WorkflowStepStatusModel())
                             select new
                             {
                                 WorkflowUuid = wfs.WorkflowUuid,
                                 StepName = wfs.StepName,
                                 Status = string.IsNullOrEmpty(wfss.Status) ? WorkflowStepStatus.Failed.ToString() : wfss.Status,
                                 StatusInfo = wfss.StepStatusInfo?.GetStatusInfo(),
                                 LastModifiedOn = wfss.LastModifiedOn == DateTime.MinValue ? DateTime.UtcNow : wfss.LastModifiedOn.ToUniversalTime(),
                                 NextStep = workflowSteps.FirstOrDefault(wf => wf.Uuid == wfss.NextStepUuid?.ToString())?.StepName
                             }).ToList();

                // Steps are attached by workflow id, so duplicate workflow entries produced by the
                // join each receive the same steps.
                foreach (var workflow in workflowList)
                {
                    // A step skipped because of a dependency is reported with the workflow Failed
                    // status name. The comparison ignores case, so a stored
                    // "skippedduetodependency" also becomes Failed.
                    workflow.Steps.AddRange(steps.Where(x => x.WorkflowUuid == workflow.WorkflowUuid).Select(status => new WorkflowStepStatusReportingModel()
                    {
                        Status = string.Equals(status.Status, WorkflowStepStatus.SkippedDueToDependency.ToString(), StringComparison.OrdinalIgnoreCase) ? WorkflowStatus.Failed.ToString() : status.Status,
                        StepName = status.StepName,
                        StatusInfo = status.StatusInfo,
                        LastModifiedOn = status.LastModifiedOn == DateTime.MinValue ? DateTime.UtcNow : status.LastModifiedOn.ToUniversalTime(),
                        NextStep = status.NextStep
                    }));
                }

                return workflowList;
            }
        }
    }
}
