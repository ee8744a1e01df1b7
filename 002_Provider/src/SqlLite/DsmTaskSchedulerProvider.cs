/*
 * Stores scheduled-task records in the DsmSchedulers table, each found by its Uuid and an optional
 * message type name, and converts them to DsmTaskSchedulerModel. Each public method waits on the
 * shared Helper.AgentDatabaseSemaphore, opens a new awWindowsAgentProviderDbEntities context and
 * releases the semaphore in a finally block, so it is serialized with DsmConflictStateRepository.
 * A null message type name in a lookup matches rows of any type for that id. Errors while querying
 * or saving are logged through the injected logger and become an empty list, null or false.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    /// <summary>
    /// Keeps no state besides the helper and the logger; every call builds and disposes its own
    /// context.
    /// </summary>
    public class DsmTaskSchedulerProvider
    {
        #region Fields
        private readonly IHelper helper;

        private readonly ILogger<DsmTaskSchedulerProvider> logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Without a logger argument, one is created from the shared Log factory.
        /// </summary>
        public DsmTaskSchedulerProvider(IHelper helper) : this(helper, Log.CreateLogger<DsmTaskSchedulerProvider>()) { }
        public DsmTaskSchedulerProvider(IHelper helper, ILogger<DsmTaskSchedulerProvider> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }
        #endregion

        #region Public Methods

        public async Task<IEnumerable<DsmTaskSchedulerModel>> GetAllAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    List<DsmTaskSchedulerModel> schedulerModelList = new List<DsmTaskSchedulerModel>();
                    try
                    {
                        // Rows are converted one at a time; if, say, the third conversion throws,
                        // the first two models are still returned and the error is only logged.
                        var taskSchedulerList = await context.DsmSchedulers.ToListAsync();
                        foreach (var item in taskSchedulerList)
                        {
                            schedulerModelList.Add(item.ToDsmTaskSchedulerModel());
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to get all the schedulers");
                    }
                    return schedulerModelList;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<DsmTaskSchedulerModel> GetAsync(string scheduleId, string scheduleMessageTypeName)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        // A null scheduleMessageTypeName makes the type test pass for every row,
                        // so the first row with that Uuid is returned whatever its type; a
                        // non-null name is compared without regard to case.
                        var taskScheduler = await context.DsmSchedulers.FirstOrDefaultAsync(x => x.Uuid == scheduleId &&
                                                                (scheduleMessageTypeName == null || scheduleMessageTypeName.Equals(x.ScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)));
                        if (taskScheduler != null)
                        {
                            return taskScheduler.ToDsmTaskSchedulerModel();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to get the scheduler with scheduler Id:{scheduleId}", scheduleId);
                    }
                    // Null means either no match or a failure that was logged.
                    return null;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> AddOrUpdateAsync(DsmTaskSchedulerModel schedulerModel)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Uses the same matching rule as GetAsync, so with a null type name an
                    // existing row of any type for this id is the one updated.
                    DsmScheduler dsmScheduler = context.DsmSchedulers.FirstOrDefault(x => x.Uuid == schedulerModel.ScheduleId &&
                                                        (schedulerModel.ScheduleMessageTypeName == null || schedulerModel.ScheduleMessageTypeName.Equals(x.ScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)));

                    if (dsmScheduler == null)
                    {
                        // A new entity is filled in full; the assignments below then set most of
                        // the same values again.
                        dsmScheduler = new DsmScheduler
                        {
                            Uuid = schedulerModel.ScheduleId,
                            Interval = schedulerModel.IntervalInMins,
                            LastRunTime = schedulerModel.LastRunTime.ToString(CultureInfo.InvariantCulture),
                            NextRunTime = schedulerModel.NextRunTime.ToString(CultureInfo.InvariantCulture),
                            State = schedulerModel.State.ToString(),
                            ActionAndContext = schedulerModel.ActionContext,
                            ScheduleMessageTypeName = schedulerModel.ScheduleMessageTypeName
                        };
                    }

                    // A zero or negative interval never overwrites a stored interval, so a caller
                    // can send 0 to keep it; a new row already holds the model's value from the
                    // initializer.
                    if (schedulerModel.IntervalInMins > 0)
                    {
                        dsmScheduler.Interval = schedulerModel.IntervalInMins;
                    }

                    // Times are written with the invariant culture, so the stored text does not
                    // depend on the machine's culture settings.
                    dsmScheduler.LastRunTime = schedulerModel.LastRunTime.ToString(CultureInfo.InvariantCulture);
                    dsmScheduler.NextRunTime = schedulerModel.NextRunTime.ToString(CultureInfo.InvariantCulture);
                    dsmScheduler.State = schedulerModel.State.ToString();

                    // A null or empty action context or message type name keeps the stored value.
                    if (!string.IsNullOrEmpty(schedulerModel.ActionContext))
                    {
                        dsmScheduler.ActionAndContext = schedulerModel.ActionContext;
                    }

                    if (!string.IsNullOrEmpty(schedulerModel.ScheduleMessageTypeName))
                    {
                        dsmScheduler.ScheduleMessageTypeName = schedulerModel.ScheduleMessageTypeName;
                    }

                    // AddOrUpdate from System.Data.Entity.Migrations inserts or updates by entity
                    // key; the result is true only if at least one row was written.
                    context.DsmSchedulers.AddOrUpdate(dsmScheduler);
                    return context.SaveChanges() > 0;
                }
            }
            catch (Exception ex)
            {
                // This catch covers the whole method, including building the context, so any
                // failure gives false.
                logger.LogError(ex, "Failed to add/update the scheduler with {ScheduleId}", schedulerModel.ScheduleId);
                return false;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> DeleteAsync(string scheduleId, string scheduleMessageTypeName)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        var schedule = context.DsmSchedulers.FirstOrDefault(x => x.Uuid == scheduleId &&
                                                                    (scheduleMessageTypeName == null || scheduleMessageTypeName.Equals(x.ScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)));

                        // A missing schedule counts as already deleted.
                        if (schedule == null)
                        {
                            return true;
                        }

                        // Removes only the first match; with a null type name, that is one row of
                        // any type for this id.
                        context.DsmSchedulers.Remove(schedule);
                        return context.SaveChanges() > 0;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to delete the scheduler with {scheduleId}", scheduleId);
                        return false;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> DeleteAsync(string scheduleId)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        // Matches every row with this id whatever its message type; the query is
                        // deferred and runs both at Any and when RemoveRange enumerates it.
                        var schedules = context.DsmSchedulers.Where(x => x.Uuid.Equals(scheduleId, StringComparison.OrdinalIgnoreCase));

                        if (!schedules.Any())
                        {
                            return true;
                        }
                        context.DsmSchedulers.RemoveRange(schedules);
                        return context.SaveChanges() > 0;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to delete the scheduler with {scheduleId}", scheduleId);
                        return false;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> DeleteAllAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (awWindowsAgentProviderDbEntities context = new awWindowsAgentProviderDbEntities(helper))
                {
                    try
                    {
                        // Loaded into memory so RemoveRange can mark each tracked entity as
                        // deleted.
                        var schedules = context.DsmSchedulers.ToList();
                        if (!schedules.Any())
                        {
                            // An empty table returns true here, unlike DeleteAllStateAsync in
                            // DsmConflictStateRepository, which returns false.
                            return true;
                        }
                        context.DsmSchedulers.RemoveRange(schedules);
                        return context.SaveChanges() > 0;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to delete all schedulers");
                        return false;
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        #endregion
    }
}
