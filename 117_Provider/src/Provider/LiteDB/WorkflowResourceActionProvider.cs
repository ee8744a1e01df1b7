/*
 * Stores links between a workflow and a resource, each carrying an action string and keyed by the
 * pair of workflow UUID and resource UUID. Adding loads all stored links once, then for each
 * incoming item updates the row with the same pair or inserts a new one. Deletes and lookups
 * filter by either the workflow UUID or the resource ID. Each method opens its own storage context
 * from the shared database context and disposes it before returning. The delete methods, and the
 * add loop for each item, log an exception and return false, while the lookups let exceptions pass
 * to the caller.
 */
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Storage.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static EvviNo.Hub.Logging.Log;

namespace Provider.LiteDB
{
    /// <summary>
    /// Implementation for the <see cref="IWorkflowResourceActionProvider"/> that supports a data-store abstraction via LiteDB.
    /// </summary>
    public class WorkflowResourceActionProvider : IWorkflowResourceActionProvider
    {
        /// <summary>
        /// LiteDb data-store context.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Implementation of the <see cref="IWorkflowResourceActionProvider"/> (supports Dependency-Injection).
        /// </summary>
        /// <param name="dbContext">The DB Context to use in order to perform database operations.</param>
        public WorkflowResourceActionProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <inheritdoc/>
        public async Task<bool> AddOrUpdateResourceActionsAsync(List<WorkflowResourceActionModel> workflowResourceActions)
        {
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                // All rows are read into memory once, so each incoming item is matched by a list
                // search instead of a query. Rows inserted by this loop are not added to the list,
                // so two inputs with the same pair both take the insert path.
                List<WorkflowResourceActionModel> queryable = (await storageContext.WorkflowResourceActionRepository.GetAllAsync()).ToList();
                bool result = true;
                foreach (WorkflowResourceActionModel workflowResourceAction in workflowResourceActions)
                {
                    try
                    {
                        // Get the resource action if present in the database
                        var resourceActionModel = queryable.FirstOrDefault(x => x.WorkflowUuid == workflowResourceAction.WorkflowUuid && x.ResourceUuid == workflowResourceAction.ResourceUuid);

                        // Resource action model is present
                        if (resourceActionModel != null)
                        {
                            // A null or empty Action keeps the stored action, but the row is still
                            // written through UpdateAsync, whose result counts toward the outcome.
                            if (!string.IsNullOrEmpty(workflowResourceAction.Action))
                            {
                                resourceActionModel.Action = workflowResourceAction.Action;
                            }
                            result &= await storageContext.WorkflowResourceActionRepository.UpdateAsync(resourceActionModel);
                            continue;
                        }

                        // Resource action model is not present
                        resourceActionModel = new WorkflowResourceActionModel
                        {
                            WorkflowUuid = workflowResourceAction.WorkflowUuid,
                            ResourceUuid = workflowResourceAction.ResourceUuid,
                            Action = workflowResourceAction.Action
                        };
                        // A new pair stores the action exactly as given, even when it is null or
                        // empty.
                        result &= await storageContext.WorkflowResourceActionRepository.InsertAsync(resourceActionModel);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Failed to add resource action for resource {ResourceUuid} of workflow {WorkflowUuid}", workflowResourceAction.ResourceUuid, workflowResourceAction.WorkflowUuid);
                        // Returning here stops at the first item that throws: later items are
                        // skipped, earlier writes stay in place, and the accumulated result is
                        // discarded.
                        return false;
                    }
                }
                // True only if every update and insert reported success. An empty input list
                // returns true after the single read.
                return result;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteResourceActionsAsync(Guid workflowUuid)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // The Guid is formatted to text once, outside the query lambda, because stored
                    // workflow UUIDs are compared as strings.
                    var workflowUuidString = workflowUuid.ToString();
                    // Get all the resource actions of the workflow
                    List<WorkflowResourceActionModel> resourceActions = (await storageContext.WorkflowResourceActionRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuidString)).ToList();

                    // Resource actions not found
                    if (resourceActions.Count == 0)
                    {
                        // Having no rows to remove counts as success, so an unknown workflow
                        // returns true without a delete call.
                        return true;
                    }
                    // delete the resource actions
                    return (await storageContext.WorkflowResourceActionRepository.DeleteManyAsync(resourceActions)) >= 0;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to delete resource actions for workflow {workflowUuid}", workflowUuid);
                return false;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteResourceActionsAsync(string resourceId)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // Get all the resource actions of the resource
                    List<WorkflowResourceActionModel> resourceActions = (await storageContext.WorkflowResourceActionRepository.GetManyAsync(x => x.ResourceUuid == resourceId)).ToList();

                    // Resource actions not found
                    if (resourceActions.Count == 0)
                    {
                        // As with the workflow overload, a resource with no links returns true
                        // without touching the store.
                        return true;
                    }
                    // delete the resource actions
                    return (await storageContext.WorkflowResourceActionRepository.DeleteManyAsync(resourceActions)) >= 0;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to delete resource actions for resource {resourceId}", resourceId);
                return false;
            }
        }

        /// <inheritdoc/>
        public async Task<List<WorkflowResourceActionModel>> GetAllResourceActionsAsync(Guid workflowUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Retrieves all the resource action entries of the given workflow.
                var workflowUuidString = workflowUuid.ToString();
                // ToList runs the query while the context is still open, before disposal. When
                // nothing matches, the result is an empty list rather than null.
                return (await storageContext.WorkflowResourceActionRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuidString)).ToList();
            }
        }

        /// <inheritdoc/>
        public async Task<List<WorkflowResourceActionModel>> GetAllResourceActionsAsync(string resourceId)
        {
            // The resource ID is compared as given, with no Guid formatting, so its text must
            // match the stored ResourceUuid exactly.
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Retrieves all the resource action entries that corresponds to the given resource.
                return (await storageContext.WorkflowResourceActionRepository.GetManyAsync(x => x.ResourceUuid == resourceId)).ToList();
            }
        }
    }
}
