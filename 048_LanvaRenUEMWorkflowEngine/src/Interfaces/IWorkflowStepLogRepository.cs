/*
 * Declares reading and upserting step logs by workflow and step UUID, plus a batch read by
 * execution id strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStepLogRepository
    {
        Task<WorkflowStepLogModel> GetWorkflowStepLogAsync(Guid workflowUuid, Guid stepUuid);

        Task<bool> AddOrUpdateWorkflowStepLogAsync(WorkflowStepLogModel stepLogModel);

        Task<List<WorkflowStepLogModel>> GetWorkflowStepLogsAsync(IReadOnlyList<string> executionIds);
    }
}
