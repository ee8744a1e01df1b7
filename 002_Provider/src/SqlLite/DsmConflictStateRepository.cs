/*
 * Stores conflict-resolution data in the DSMConflictStates table, one row per device, user and
 * resource identifier, holding two JSON columns: a trail of ConflictResolutionStateModel entries
 * keyed by ResourceUuid, and a list of hierarchy nodes. Every method waits on the shared
 * Helper.AgentDatabaseSemaphore before opening a fresh awWindowsAgentProviderDbEntities context,
 * and releases it in a finally block, so database access here is serialized with
 * DsmTaskSchedulerProvider. Writers change all affected rows in memory and call SaveChanges once
 * per batch. The trail writer and the hierarchy writer can each create a row, filling both JSON
 * columns with "[]" so that the other writer can later fill its own column. Read methods turn rows
 * into models through extension methods.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    /// <summary>
    /// DsmConflictStateRepository
    /// </summary>
    public class DsmConflictStateRepository
    {
        /// <summary>
        /// Passed to every context built here; the class keeps no other state, so each call works
        /// on its own new context.
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="helper"></param>
        public DsmConflictStateRepository(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// CreateOrUpdateStateAsync
        /// </summary>
        /// <param name="conflictResolutionStateModel"></param>
        /// <returns></returns>
        public async Task<bool> CreateOrUpdateStateAsync(IEnumerable<ConflictResolutionStateModel> conflictResolutionStateModel)
        {
            // Acquired before the try, so the finally only releases a slot this call really took.
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Each input model is merged into the row for its device, user and resource
                    // identifier; several models with the same key end up in one row's trail, one
                    // entry per ResourceUuid.
                    foreach (ConflictResolutionStateModel crStateModel in conflictResolutionStateModel)
                    {
                        // Queries the database only, so it does not see rows added earlier in this
                        // loop that are not yet saved.
                        DSMConflictState conflictStates = dbEntities.DSMConflictStates.FirstOrDefault(d => d.DeviceUuid == crStateModel.DeviceUuid.ToString() &&
                                                                                                      d.UserUuid == crStateModel.UserUuid.ToString() &&
                                                                                                      d.ResourceIdentifier == crStateModel.ResourceIdentifier);

                        // Falls back to the context's Local set, which holds entities added by
                        // earlier iterations; without it, two models sharing a key would each
                        // insert a row. Example: models A and B for the same device, user and
                        // resource but with different ResourceUuid: A inserts the row, B finds it
                        // here, and its entry is appended to the same trail.
                        conflictStates = conflictStates ?? dbEntities.DSMConflictStates.Local.FirstOrDefault(d => d.DeviceUuid == crStateModel.DeviceUuid.ToString() &&
                                                                                                      d.UserUuid == crStateModel.UserUuid.ToString() &&
                                                                                                      d.ResourceIdentifier == crStateModel.ResourceIdentifier);

                        if (conflictStates == null)
                        {
                            // ResourceType comes from the model that creates the row and is not
                            // changed by later merges; both JSON columns start as empty arrays, so
                            // the deserialization below always gets a list.
                            conflictStates = new DSMConflictState
                            {
                                UserUuid = crStateModel.UserUuid.ToString(),
                                DeviceUuid = crStateModel.DeviceUuid.ToString(),
                                ResourceIdentifier = crStateModel.ResourceIdentifier,
                                ConflictExecutionTrail = "[]",
                                ResourceHierarchyNode = "[]",
                                ResourceType = crStateModel.ResourceType.ToString()
                            };
                            dbEntities.DSMConflictStates.Add(conflictStates);
                        }

                        // The whole stored JSON array is read, edited in memory and written back
                        // as one value.
                        List<ConflictResolutionStateModel> existingTrail = JsonConvert.DeserializeObject<List<ConflictResolutionStateModel>>(conflictStates.ConflictExecutionTrail);

                        // Within a row, trail entries are matched by ResourceUuid alone.
                        ConflictResolutionStateModel existingTrailTmp = existingTrail.FirstOrDefault(t => t.ResourceUuid == crStateModel.ResourceUuid);
                        if (existingTrailTmp != null)
                        {
                            // Only status, action type, sources, policy and last-modified time are
                            // copied onto an existing entry; its other fields keep their stored
                            // values.
                            existingTrailTmp.ActionStatus = crStateModel.ActionStatus;
                            existingTrailTmp.ActionType = crStateModel.ActionType;
                            existingTrailTmp.Sources = crStateModel.Sources;
                            existingTrailTmp.Policy = crStateModel.Policy;
                            existingTrailTmp.LastModifiedTime = crStateModel.LastModifiedTime;
                        }
                        else
                        {
                            // A new entry stores the incoming model with all of its fields.
                            existingTrail.Add(crStateModel);
                        }

                        // Written back on every iteration, so a later model in the same batch that
                        // has the same key reads this updated trail.
                        conflictStates.ConflictExecutionTrail = JsonConvert.SerializeObject(existingTrail);
                    }

                    // One SaveChanges for the whole batch; an exception here or earlier skips the
                    // true result and is logged, and false is returned.
                    dbEntities.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The whole input collection is logged as a structured property.
                Log.Logger.LogError(ex, "Error occurred while saving trail {@ConflictResolutionStateModel}", conflictResolutionStateModel);
                return false;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// GetStateAsync
        /// </summary>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        public async Task<IEnumerable<ConflictResolutionStateModel>> GetStateAsync(Guid userUuid, Guid deviceUuid, ResourceType resourceType)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Matches on the string forms of the Guids and the enum name, which is how the
                    // writers store them. ToList runs the query while the context and semaphore
                    // are still held; the SelectMany that flattens rows into models is deferred
                    // until the caller enumerates the result.
                    return context.DSMConflictStates
                        .Where(d => d.UserUuid == userUuid.ToString() && d.ResourceType == resourceType.ToString() && d.DeviceUuid == deviceUuid.ToString())
                        .AsEnumerable()
                        .ToList()
                        .SelectMany(c => c.ToConflictResolutionStateModel());
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error occurred while getting state for {UserUuid} and {DeviceUuid} and {ResourceType}", userUuid, deviceUuid, resourceType);
                // Any failure gives an empty sequence, so callers see the same result as when no
                // state is stored.
                return Enumerable.Empty<ConflictResolutionStateModel>();
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }


        /// <summary>
        ///Retrives All the records in DSMConflictStates
        /// </summary>
        /// <returns></returns>
        public virtual IList<ConflictResolutionStateModel> GetAllStates()
        {
            // Uses a blocking Wait, unlike the async methods. There is no catch, so exceptions
            // reach the caller once the finally has released the semaphore.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {                                                          
                    List<ConflictResolutionStateModel> conflictResolutionStateModels = new List<ConflictResolutionStateModel>();
                    // Loads every row for all users, devices and resource types.
                    List<DSMConflictState> dSMConflictStates = context.DSMConflictStates.ToList();               

                    foreach (DSMConflictState dbEntity in dSMConflictStates)
                    {
                        // Each row adds whatever ToConflictResolutionStateModel returns for it,
                        // all flattened into one list.
                        conflictResolutionStateModels.AddRange(dbEntity.ToConflictResolutionStateModel());
                    }

                    return conflictResolutionStateModels;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }


        /// <summary>
        /// DeleteStateAsync
        /// </summary>
        /// <param name="conflictResolutionStateModel"></param>
        /// <returns></returns>
        public async Task<bool> DeleteStateAsync(IEnumerable<ConflictResolutionStateModel> conflictResolutionStateModel)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (ConflictResolutionStateModel crStateModel in conflictResolutionStateModel)
                    {
                        // No Local fallback is used, because this loop never adds rows; a row
                        // already tracked from an earlier iteration comes back as the same tracked
                        // instance, with that iteration's removals still in place.
                        DSMConflictState conflictStates = dbEntities.DSMConflictStates.FirstOrDefault(d => d.DeviceUuid == crStateModel.DeviceUuid.ToString() &&
                                                                                                      d.UserUuid == crStateModel.UserUuid.ToString() &&
                                                                                                      d.ResourceIdentifier == crStateModel.ResourceIdentifier);

                        // A missing row or an empty trail is skipped and is not treated as an
                        // error.
                        if (conflictStates != null && !string.IsNullOrEmpty(conflictStates.ConflictExecutionTrail))
                        {
                            List<ConflictResolutionStateModel> existingTrail = JsonConvert.DeserializeObject<List<ConflictResolutionStateModel>>(conflictStates.ConflictExecutionTrail);
                            // Removes every entry with the same ResourceUuid, UserUuid and
                            // DeviceUuid. The row stays, even if its trail becomes empty, and its
                            // hierarchy column is not touched.
                            existingTrail.RemoveAll(cr => cr.ResourceUuid == crStateModel.ResourceUuid && cr.UserUuid == crStateModel.UserUuid && cr.DeviceUuid == crStateModel.DeviceUuid);

                            conflictStates.ConflictExecutionTrail = JsonConvert.SerializeObject(existingTrail);
                        }
                    }

                    // Returns true even when no entry matched.
                    dbEntities.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error occurred while deleting state");
                return false;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// DeleteAllState
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteAllStateAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var states = dbEntities.DSMConflictStates;
                    // Removes every row, so both trail and hierarchy data are lost.
                    dbEntities.DSMConflictStates.RemoveRange(states);
                    // True only if at least one row was deleted; an already empty table gives
                    // false, the same result as a failure.
                    return await Task.FromResult(dbEntities.SaveChanges() > 0).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error occurred while deleting state");
                return false;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

        }

        /// <summary>
        /// CreateOrUpdateHierarchyAsync
        /// </summary>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="hierarchy"></param>
        /// <returns></returns>
        public async Task<bool> CreateOrUpdateHierarchyAsync(Guid userUuid, Guid deviceUuid, IEnumerable<ResourceExecutionHierarchy> hierarchy)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Each item maps to one row by its ResourceIdentifier, using the method's
                    // userUuid and deviceUuid for all items.
                    foreach (ResourceExecutionHierarchy hierarchyItem in hierarchy)
                    {
                        DSMConflictState dsmConflictState = context.DSMConflictStates.FirstOrDefault(d => d.DeviceUuid == deviceUuid.ToString() &&
                                                                                                      d.UserUuid == userUuid.ToString() &&
                                                                                                      d.ResourceIdentifier == hierarchyItem.ResourceIdentifier);

                        if (dsmConflictState == null)
                        {
                            // A new row takes ResourceType from the item's Type; its trail starts
                            // as "[]" for CreateOrUpdateStateAsync to fill later.
                            dsmConflictState = new DSMConflictState
                            {
                                UserUuid = userUuid.ToString(),
                                DeviceUuid = deviceUuid.ToString(),
                                ResourceIdentifier = hierarchyItem.ResourceIdentifier,
                                ConflictExecutionTrail = "[]",
                                ResourceHierarchyNode = "[]",
                                ResourceType = hierarchyItem.Type.ToString()
                            };
                            context.DSMConflictStates.Add(dsmConflictState);
                        }

                        // Replaces the row's whole hierarchy node list and leaves the conflict
                        // trail as it is.
                        dsmConflictState.ResourceHierarchyNode = JsonConvert.SerializeObject(hierarchyItem.ResourceHierarchyNodes);
                    }

                    context.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error occurred while saving {@ResourceExecutionHierarchy} for {UserUuid} and {DeviceUuid}", hierarchy, userUuid, deviceUuid);
                return false;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// GetHierarchyAsync
        /// </summary>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <returns></returns>
        public async Task<IEnumerable<ResourceExecutionHierarchy>> GetHierarchyAsync(Guid userUuid, Guid deviceUuid)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Gives one hierarchy per row for this user and device across all resource
                    // types, including rows made only by trail writes, whose hierarchy column may
                    // still be "[]". ToList runs the query before the context is disposed; the
                    // Select runs later.
                    return context.DSMConflictStates.Where(d => d.DeviceUuid == deviceUuid.ToString() && d.UserUuid == userUuid.ToString())
                        .AsEnumerable()
                        .ToList()
                        .Select(d => d.ToResourceExecutionHierarchy());
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error occurred while getting hierarchy for {UserUuid} and {DeviceUuid}", userUuid, deviceUuid);
                return Enumerable.Empty<ResourceExecutionHierarchy>();
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

    }
}
