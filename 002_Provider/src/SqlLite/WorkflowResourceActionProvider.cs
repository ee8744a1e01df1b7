/*
 * Stores and reads workflow resource actions, which are rows keyed by a workflow UUID and a
 * resource UUID, through an Entity Framework context built from the injected helper. Every public
 * method first waits on the shared Helper.AgentDatabaseSemaphore and releases it in a finally
 * block, so its database work is gated together with any other code using that semaphore. Each
 * call also opens and disposes its own context. Writes report success as a bool, and deletes count
 * "nothing to delete" as success. The filtered reads log and rethrow query errors, and every read
 * turns rows into WorkflowResourceActionModel objects through MapModel.
 */
using Core.Model;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Migrations;
using System.Linq;
using EvviNo.Hub.Logging;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace Provider.SqlLite
{
    public class WorkflowResourceActionProvider
    {
        private readonly IHelper helper;

        private readonly ILogger<WorkflowResourceActionProvider> logger;
        /// <summary>
        /// Uses a logger from Log.CreateLogger and chains to the full constructor, so both paths
        /// set the same two fields.
        /// </summary>
        public WorkflowResourceActionProvider(IHelper helper) : this(helper, Log.CreateLogger<WorkflowResourceActionProvider>()) { }
        public WorkflowResourceActionProvider(IHelper helper, ILogger<WorkflowResourceActionProvider> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Upserts each item by its (WorkflowUuid, ResourceUuid) pair and saves once for the whole
        /// batch. An existing row takes the new Action only when it is non-empty, so a null or
        /// empty Action never clears a stored value. A new row copies Action as given. Returns true
        /// only when SaveChanges reports at least one affected row, so an empty list returns false.
        /// </summary>
        public bool AddOrUpdateResourceActions(List<WorkflowResourceActionModel> workflowResourceActions)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var workflowResourceAction in workflowResourceActions)
                    {
                        try
                        {
                            var result = dbEntities.WorkflowResourceActions.FirstOrDefault(x => x.WorkflowUuid == workflowResourceAction.WorkflowUuid && x.ResourceUuid == workflowResourceAction.ResourceUuid);
                            if (result != null)
                            {
                                if (!string.IsNullOrEmpty(workflowResourceAction.Action))
                                {
                                    result.Action = workflowResourceAction.Action;
                                }
                            }
                            else
                            {
                                result = new WorkflowResourceAction()
                                {
                                    WorkflowUuid = workflowResourceAction.WorkflowUuid,
                                    ResourceUuid = workflowResourceAction.ResourceUuid,
                                    Action = workflowResourceAction.Action
                                };
                            }
                            // Stages both the updated row and the new row. Nothing reaches the
                            // database until SaveChanges below.
                            dbEntities.WorkflowResourceActions.AddOrUpdate(result);
                        }
                        catch(Exception ex)
                        {
                            logger.LogError(ex, "Failed to add resource action for resource {ResourceUuid} of workflow {WorkflowUuid}", workflowResourceAction.ResourceUuid, workflowResourceAction.WorkflowUuid);
                            // Returning here disposes the context without saving, so none of the
                            // batch is written, including items staged before the failure.
                            return false;
                        }
                    }
                    // This sits outside the per-item try, so a database error while saving
                    // propagates to the caller, after the semaphore is released, instead of
                    // returning false.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

        }
        /// <summary>
        /// Matches rows against the Guid's default string form (lowercase hex in 8-4-4-4-12 groups
        /// with hyphens). Stored WorkflowUuid values must be in that text form to be found.
        /// </summary>
        public bool DeleteResourceActions(Guid workflowUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        var results = dbEntities.WorkflowResourceActions.Where(x => x.WorkflowUuid == workflowUuid.ToString());
                        // An absent workflow counts as a successful delete. Otherwise the result
                        // is true when SaveChanges removes at least one row.
                        if (!results.Any())
                        {
                            return true;
                        }
                        dbEntities.WorkflowResourceActions.RemoveRange(results);
                        return dbEntities.SaveChanges() > 0;
                    }
                    catch(Exception ex)
                    {
                        logger.LogError(ex, "Failed to delete resource actions for workflow {workflowUuid}", workflowUuid);
                        return false;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

        }

        /// <summary>
        /// Same flow as the Guid overload, but compares ResourceUuid to the given string exactly as
        /// passed, with no formatting.
        /// </summary>
        public bool DeleteResourceActions(string resourceId)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        var results = dbEntities.WorkflowResourceActions.Where(x => x.ResourceUuid == resourceId);
                        if (!results.Any())
                        {
                            return true;
                        }
                        dbEntities.WorkflowResourceActions.RemoveRange(results);
                        return dbEntities.SaveChanges() > 0;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to delete resource actions for resource {resourceId}", resourceId);
                        return false;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        /// <summary>
        /// Reads the whole table with no filter and no logging, so errors propagate unlogged. The
        /// list is filled inside the using, so the query runs before the context is disposed.
        /// </summary>
        public List<WorkflowResourceActionModel> GetAllResourceActions()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var result = new List<WorkflowResourceActionModel>();
                    foreach (var data in dbEntities.WorkflowResourceActions)
                    {
                        result.Add(MapModel(data));
                    }
                    return result;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        /// <summary>
        /// Filters by workflow inside the query. Failures are logged and rethrown, so a caller gets
        /// the exception and not a partial or empty list.
        /// </summary>
        public List<WorkflowResourceActionModel> GetAllResourceActions(Guid workflowUuid)
        {
            var result = new List<WorkflowResourceActionModel>();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        foreach (var data in dbEntities.WorkflowResourceActions.Where(x => x.WorkflowUuid == workflowUuid.ToString()))
                        {
                            result.Add(MapModel(data));
                        }
                    }
                    catch(Exception ex)
                    {
                        logger.LogError(ex, "Failed to get all resource actions for worflow {workflowUuid}", workflowUuid);
                        throw;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            // The list is already fully built, so returning it after the semaphore is released
            // does not touch the disposed context.
            return result;
        }

        /// <summary>
        /// Resource-based counterpart of the workflow read. It compares ResourceUuid to the string
        /// as passed.
        /// </summary>
        public List<WorkflowResourceActionModel> GetAllResourceActions(string resourceId)
        {
            var result = new List<WorkflowResourceActionModel>();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        foreach (var data in dbEntities.WorkflowResourceActions.Where(x => x.ResourceUuid == resourceId))
                        {
                            result.Add(MapModel(data));
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to get all resource actions for resource {resourceId}", resourceId);
                        throw;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return result;
        }

        /// <summary>
        /// Copies WorkflowUuid, ResourceUuid and Action into a new model. A null input gives a null
        /// output.
        /// </summary>
        private WorkflowResourceActionModel MapModel(WorkflowResourceAction model)
        {
            if (model != null)
                return new WorkflowResourceActionModel()
                {
                    WorkflowUuid = model.WorkflowUuid,
                    ResourceUuid = model.ResourceUuid,
                    Action=model.Action
                };
            return null;
        }

    }
}
