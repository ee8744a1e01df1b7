/*
 * Reads workflows and their stored status rows through the agent database context and shapes them
 * into WorkflowStatusModel objects, each with a list of step models. Both methods wait on the
 * shared AgentDatabaseSemaphore before opening a context and release it in finally, so their reads
 * never overlap with other code holding that semaphore. Each method left-joins workflows to
 * statuses and steps to step statuses, and fills in the NotEvaluated enum name when no status text
 * is stored.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.SqlLite
{
    public class WorkflowStatusProvider
    {
        #region dependency members
        /// <summary>
        /// Passed to every new context this class creates.
        /// </summary>
        private readonly IHelper helper;

        #endregion dependency members

        #region constructor
        public WorkflowStatusProvider(IHelper helper)
        {
            this.helper = helper;
        }
        #endregion constructor

        public async Task<List<WorkflowStatusModel>> GetAllWorkflowStatusAsync()
        {
            // The wait sits outside the try so that the finally block releases only a slot this
            // call actually took.
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // SelectMany over a DefaultIfEmpty subquery acts as a left outer join. A
                    // workflow with no status row still yields one model: its status is null, so
                    // NotEvaluated is used. A workflow with two status rows yields two models.
                    var results = await context.Workflows.SelectMany(
                        wf => context.WorkflowStatuses.Where(status => status.WorkflowUuid == wf.Uuid).DefaultIfEmpty(),
                        (wf, wfs) => new WorkflowStatusModel
                        {
                            WorkflowUuid = wf.Uuid,
                            WorkflowName = wf.Name,
                            Version = wf.Version,
                            Status = string.IsNullOrEmpty(wfs.Status) ? LanvaRen.UEM.WorkflowEngine.WorkflowStatus.NotEvaluated.ToString() : wfs.Status,
                            LastModifiedOn = wfs.LastModifiedOn
                        }).ToListAsync().ConfigureAwait(false);

                    // Loads the steps of every workflow in one query with ToList, joined to their
                    // step statuses in the same left-join way, so they can be matched to workflows
                    // in memory.
                    var workflowSteps = context.WorkflowSteps
                        .SelectMany(wfs => context.WorkflowStepStatuses.Where(status => status.StepUuid == wfs.Uuid)
                        .DefaultIfEmpty(), (wfs, wfss) => new
                        {
                            wfs.WorkflowUuid,
                            StepName = wfs.Name,
                            Status = string.IsNullOrEmpty(wfss.Status) ? LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.NotEvaluated.ToString() : wfss.Status,
                            wfss.Reason,
                            wfss.LastModifiedOn
                        }).ToList();

                    foreach (var workflow in results)
                    {
                        // Steps are matched by comparing WorkflowUuid strings, and the whole step
                        // list is scanned once per workflow. For example, 3 workflows and 10 steps
                        // give 30 comparisons.
                        workflow.Steps.AddRange(workflowSteps.Where(x => x.WorkflowUuid == workflow.WorkflowUuid)
                            .Select(status => new WorkflowStepModel
                            {
                                Status = status.Status,
                                StepName = status.StepName,
                                LastModifiedOn = status.LastModifiedOn,
                            }));
                    }

                    return results;
                }
            }
            finally
            {
                // Runs on success, on early return and on exception, so the semaphore is always
                // given back.
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<WorkflowStatusModel> GetWorkflowStatusAsync(Guid workflowUuid)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The Uuid column is compared with Guid.ToString(), which produces lowercase
                    // hyphenated text, so a match depends on the stored text having that same
                    // form. SingleOrDefaultAsync throws if the join yields more than one row, for
                    // example when there are two status rows.
                    var workflow = await context.Workflows.SelectMany(
                        wf => context.WorkflowStatuses.Where(status => status.WorkflowUuid == wf.Uuid).DefaultIfEmpty(),
                        (wf, wfs) => new { wf, wfs }).Where(joined => joined.wf.Uuid == workflowUuid.ToString()).Select(joined => new WorkflowStatusModel
                        {
                            WorkflowUuid = joined.wf.Uuid,
                            WorkflowName = joined.wf.Name,
                            Version = joined.wf.Version,
                            Status = string.IsNullOrEmpty(joined.wfs.Status) ? LanvaRen.UEM.WorkflowEngine.WorkflowStatus.NotEvaluated.ToString() : joined.wfs.Status,
                            LastModifiedOn = joined.wfs.LastModifiedOn
                        }).SingleOrDefaultAsync().ConfigureAwait(false);

                    // When there is no matching workflow, the step query is skipped and the
                    // finally block still releases the semaphore.
                    if (workflow == null)
                    {
                        return null;
                    }

                    // Unlike the list method, this filters the steps to one workflow inside the
                    // query and awaits the result asynchronously.
                    var steps = await context.WorkflowSteps
                        .SelectMany(wfs => context.WorkflowStepStatuses.Where(status => status.StepUuid == wfs.Uuid)
                        .DefaultIfEmpty(), (wfs, wfss) => new { wfs, wfss }).Where(joined => joined.wfs.WorkflowUuid == workflowUuid.ToString())
                        .Select(joined => new
                        {
                            StepName = joined.wfs.Name,
                            Status = string.IsNullOrEmpty(joined.wfss.Status) ? LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.NotEvaluated.ToString() : joined.wfss.Status,
                            joined.wfss.Reason,
                            joined.wfss.LastModifiedOn
                        })
                        .ToListAsync().ConfigureAwait(false);

                    workflow.Steps.AddRange(steps
                        .Select(x => new WorkflowStepModel
                        {
                            Status = x.Status,
                            StepName = x.StepName,
                            LastModifiedOn = x.LastModifiedOn,
                        }));

                    return workflow;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
