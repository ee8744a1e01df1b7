using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using VELVEREN.Win32.Utilities.GenericHelper;
using LanvaRen.UEM.WorkflowEngine;
using System.Data.Entity;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    /// <summary>
    /// Provides workflow management operations.
    /// </summary>
    public class WorkflowProvider
    {
        /// <summary>
        /// The helper instance for dependency resolution.
        /// </summary>
        IHelper helper;

        /// <summary>
        /// Repository instance to get workflow status datta.
        /// </summary>
        WorkflowStatusRepository workflowStatusRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowProvider"/> class.
        /// </summary>
        /// <param name="helper">The helper instance.</param>
        /// <param name="workflowStatusRepository"> Instance of workfloe status repository.</param>
        public WorkflowProvider(IHelper helper, WorkflowStatusRepository workflowStatusRepository)
        {
            this.helper = helper;
            this.workflowStatusRepository = workflowStatusRepository;
        }

        /// <summary>
        /// Gets all workflows from the database.
        /// </summary>
        /// <returns>List of all workflow models.</returns>
        public async Task<List<WorkflowModel>> GetAllAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    return await context.Workflows.Select(p => new WorkflowModel()
                    {
                        Uuid = p.Uuid,
                        Version = p.Version,
                    }).ToListAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Gets all workflows matching the specified status.
        /// </summary>
        /// <param name="workflowStatus">The workflow status to filter by.</param>
        /// <returns>List of workflow models matching the status.</returns>
        public async Task<List<WorkflowModel>> GetAllWorkflowsByStatusAsync(LanvaRen.UEM.WorkflowEngine.WorkflowStatus workflowStatus)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    return await
                        context.Workflows.Join(context.WorkflowStatuses, workflow => workflow.Uuid,
                        status => status.WorkflowUuid, (workflow, status) => new
                        {
                            workflow,
                            status
                        }).Where(p => p.status.Status == workflowStatus.ToString()).Select(p => new WorkflowModel()
                        {
                            Uuid = p.workflow.Uuid,
                            Version = p.workflow.Version,
                        }).ToListAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Adds multiple workflows to the database.
        /// </summary>
        /// <param name="workflowModels">Collection of workflow models to add.</param>
        /// <returns>The number of records saved.</returns>
        public async Task<int> AddAllAsync(IEnumerable<WorkflowModel> workflowModels)
        {
            IEnumerable<Workflow> workflows = workflowModels.Select(p => new Workflow()
            {
                Name = p.Name,
                Uuid = p.Uuid,
                Type = p.Type,
                Version = p.Version,
                StartAt = p.StartAt,
                SchemaVersion = p.SchemaVersion,
            });
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    context.Workflows.AddRange(workflows);
                    return await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            catch(Exception ex)
            {
                Log.Logger.LogError(ex, "Exception add all.");
                throw;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Updates existing workflows in the database.
        /// </summary>
        /// <param name="workflowModels">Collection of workflow models to update.</param>
        /// <returns>The number of records saved.</returns>
        public async Task<int> UpdateAsync(IEnumerable<WorkflowModel> workflowModels)
        {
            IEnumerable<string> uuid = workflowModels.Select(p => p.Uuid);
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var workflow in context.Workflows.Where(p => uuid.Contains(p.Uuid)))
                    {
                        var model = workflowModels.First(p => p.Uuid == workflow.Uuid);
                        workflow.Name = model.Name;
                        workflow.Uuid = model.Uuid;
                        workflow.Type = model.Type;
                        workflow.Version = model.Version;
                    }

                    return await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes workflows from the database.
        /// </summary>
        /// <param name="workflowModels">Collection of workflow models to delete.</param>
        /// <returns>The number of records saved.</returns>
        public async Task<int> DeleteAsync(IEnumerable<WorkflowModel> workflowModels)
        {
            IEnumerable<string> uuids = workflowModels.Select(p => p.Uuid);
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    IQueryable<Workflow> res = context.Workflows.Where(p => uuids.Contains(p.Uuid));
                    context.Workflows.RemoveRange(res);
                    return await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes all workflows from the database.
        /// </summary>
        /// <returns>The number of records saved.</returns>
        public async Task<int> DeleteAllAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    List<Workflow> workflows = context.Workflows.ToList();
                    context.Workflows.RemoveRange(workflows);
                    return await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Changes workflow steps in progress to skipped and the step to be executed to required status excerpt for the first step.
        /// </summary>
        /// <param name="workflowUuid">The workflow uuid.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="workflowStepStatus">The workflow step status to be executed.</param>
        /// <returns>True when no step was in progress, otherwise the result of saving the step statuses.</returns>
        public async Task<bool> UpdateInProgressStepsToStatus(Guid workflowUuid, Guid deviceUuid, LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus workflowStepStatus)
        {
            using (var context = new awWindowsAgentProviderDbEntities(helper))
            {
                var stepsInProgress = (await workflowStatusRepository.GetWorkflowStepsByStatusAsync(workflowUuid, deviceUuid, LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.InProgress).ConfigureAwait(false));
                if (stepsInProgress.Any())
                {
                    foreach (var step in stepsInProgress)
                    {
                        step.Status = LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.Skipped;
                    }

                    var requiredSteps = await workflowStatusRepository.GetWorkflowStepsByStatusAsync(workflowUuid, deviceUuid, workflowStepStatus)
                            .ConfigureAwait(false);

                    if (!requiredSteps.Any())
                    {
                        var stepsToUdate = stepsInProgress.Select(y => y.StepUuid.ToString()).ToList();
                        var workflowSteps = context.WorkflowSteps.Where(x => x.WorkflowUuid == workflowUuid.ToString() && stepsToUdate.Contains(x.Uuid));
                        var nextSteps = workflowSteps.Select(y => y.Next).ToList();
                        var stepToExecute = workflowSteps.Single(x => string.IsNullOrEmpty(x.Scope) && !nextSteps.Contains(x.Uuid));
                        stepsInProgress.First(step => step.StepUuid.ToString() == stepToExecute.Uuid).Status = workflowStepStatus;
                    }

                    return await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(stepsInProgress).ConfigureAwait(false);
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
