/*
 * Stores task schedule records in LiteDB, found by ScheduleId and, optionally, by
 * ScheduleMessageTypeName. Each method opens its own storage context from the injected IDbContext
 * and disposes it when done. The read methods and SaveAsync let exceptions propagate.
 * AddOrUpdateAsync and both DeleteAsync overloads catch any exception, log it with the schedule id
 * and return false. Where a method takes a message type name, a null name matches any type.
 */
namespace Provider.LiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Model;
    using Core.Provider;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Storage;
    using Storage.Contexts;
    using Microsoft.Extensions.Logging;

    public class DsmTaskSchedulerProvider : IDsmTaskScheduleProvider
    {
        private readonly IDbContext dbContext;

        public DsmTaskSchedulerProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<IEnumerable<DsmTaskSchedulerModel>> GetAllAsync()
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                return await storageContext.DsmTaskScheduleRepository.GetAllAsync();
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<DsmTaskSchedulerModel> GetAsync(
          string scheduleId,
          string scheduleMessageTypeName)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // Loads all schedules and filters in memory. ScheduleId and message type are
                // compared case-insensitively, and null is returned when nothing matches.
                return (await storageContext.DsmTaskScheduleRepository.GetAllAsync()).FirstOrDefault<DsmTaskSchedulerModel>(x => x.ScheduleId.Equals(scheduleId, StringComparison.OrdinalIgnoreCase) && (scheduleMessageTypeName == null || scheduleMessageTypeName.Equals(x.ScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)));
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<bool> AddOrUpdateAsync(DsmTaskSchedulerModel schedulerModel)
        {
            try
            {
                using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    // ScheduleId is compared here with ==, which is case-sensitive, unlike
                    // GetAsync. The message type is still compared case-insensitively, and the
                    // first match is taken.
                    DsmTaskSchedulerModel model = (await storageContext.DsmTaskScheduleRepository.GetManyAsync(x => x.ScheduleId == schedulerModel.ScheduleId && (schedulerModel.ScheduleMessageTypeName == null || schedulerModel.ScheduleMessageTypeName.Equals(x.ScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)))).FirstOrDefault<DsmTaskSchedulerModel>();
                    if (model != null)
                    {
                        // A zero or negative interval keeps the stored value. For example, stored
                        // 30 with incoming 0 stays 30.
                        if (schedulerModel.IntervalInMins > 0)
                            model.IntervalInMins = schedulerModel.IntervalInMins;
                        model.LastRunTime = schedulerModel.LastRunTime;
                        model.NextRunTime = schedulerModel.NextRunTime;
                        model.State = schedulerModel.State;
                        model.ActionContext = schedulerModel.ActionContext;
                        // A null incoming type overwrites the stored type with null.
                        model.ScheduleMessageTypeName = schedulerModel.ScheduleMessageTypeName;
                        return await storageContext.DsmTaskScheduleRepository.UpdateAsync(model);
                    }
                    // With no match, the incoming model is upserted as given.
                    return await storageContext.DsmTaskScheduleRepository.UpsertAsync(schedulerModel);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Failed to add/update the scheduler with {ScheduleUuid}", new object[1]
                {
          schedulerModel.ScheduleId
                });
                return false;
            }
        }

        public async Task<bool> DeleteAsync(string scheduleId, string scheduleMessageTypeName)
        {
            try
            {
                using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    IEnumerable<DsmTaskSchedulerModel> matchingSchedules = await storageContext.DsmTaskScheduleRepository.GetManyAsync(x => x.ScheduleId == scheduleId && (scheduleMessageTypeName == null || scheduleMessageTypeName.Equals(x.ScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)));
                    // Returns true when nothing matched. Otherwise it is true for any non-negative
                    // deleted count.
                    return !matchingSchedules.Any<DsmTaskSchedulerModel>() || await storageContext.DsmTaskScheduleRepository.DeleteManyAsync(matchingSchedules.ToList<DsmTaskSchedulerModel>()) >= 0;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Failed to delete the scheduler with {Uuid}", new object[1]
                {
          scheduleId
                });
                return false;
            }
        }

        public async Task<bool> DeleteAsync(string scheduleId)
        {
            try
            {
                using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    // This overload ignores the message type and matches ScheduleId
                    // case-insensitively, removing schedules of every type under that id.
                    IEnumerable<DsmTaskSchedulerModel> matchingSchedules = await storageContext.DsmTaskScheduleRepository.GetManyAsync(x => scheduleId.Equals(x.ScheduleId, StringComparison.OrdinalIgnoreCase));
                    return !matchingSchedules.Any<DsmTaskSchedulerModel>() || await storageContext.DsmTaskScheduleRepository.DeleteManyAsync(matchingSchedules.ToList<DsmTaskSchedulerModel>()) >= 0;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Failed to delete the scheduler with {Uuid}", new object[1]
                {
          scheduleId
                });
                return false;
            }
        }

        public async Task<bool> SaveAsync(ICollection<DsmTaskSchedulerModel> schedulerModels)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // The result is true only when the repository reports a count above zero.
                return await storageContext.DsmTaskScheduleRepository.UpsertManyAsync(schedulerModels) > 0;
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }
    }
}
