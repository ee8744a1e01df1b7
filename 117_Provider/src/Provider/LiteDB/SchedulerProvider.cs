/*
 * Stores workflow schedule entries identified by workflow Uuid, StepName and, optionally,
 * StepScheduleMessageTypeName. Lookups compare StepName case-insensitively and treat a null
 * message type name as matching any type. AddOrUpdateAsync merges the incoming values into the
 * first matching entry, or inserts the model when none matches. Write methods catch exceptions,
 * log them and return false, while read methods let exceptions propagate. Every method uses its
 * own storage context and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using EvviNo.Hub.Logging;

namespace Provider.LiteDB
{
    /// <summary>
    /// Used for scheduling work flows
    /// </summary>
    public class SchedulerProvider : ISchedulerProvider
    {
        /// <summary>
        /// Factory for the storage contexts that each method opens and disposes.
        /// </summary>
        private readonly IDbContext dbContext;

        public SchedulerProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<List<SchedulerModel>> GetAllAsync()
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                return (await storageContext.SchedulerRepository.GetAllAsync().ConfigureAwait(false)).ToList();
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        /// <summary>
        /// Get a schedule
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="stepName"></param>
        /// <param name="stepScheduleMessageTypeName"></param>
        /// <returns></returns>
        public async Task<SchedulerModel> GetAsync(Guid uuid, string stepName, string stepScheduleMessageTypeName)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // With a null type name, the first entry for the uuid and step is returned
                // whatever its type. For example, GetAsync(id, "Upload", null) can return an entry
                // of any message type under step "upload".
                var scheduledMessages = await storageContext.SchedulerRepository.GetManyAsync(x => x.Uuid == uuid
                     && x.StepName.Equals(stepName, StringComparison.OrdinalIgnoreCase)
                     && (stepScheduleMessageTypeName == null || stepScheduleMessageTypeName.Equals(x.StepScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)))
                    .ConfigureAwait(false);
                return scheduledMessages.FirstOrDefault(); 
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<bool> AddOrUpdateAsync(SchedulerModel schedulerModel)
        {
            try
            {
                // The null check sits inside the try, so a null model ends in the catch below and
                // returns false. The log there uses the null-conditional operator for that case.
                Enforce.NotNull(schedulerModel, nameof(schedulerModel));

                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // Matching uses the same rule as GetAsync, so a model with a null type name
                    // merges into the first entry for its uuid and step.
                    var model = (await storageContext.SchedulerRepository.GetManyAsync(x => x.Uuid == schedulerModel.Uuid && x.StepName.Equals(schedulerModel.StepName, StringComparison.OrdinalIgnoreCase) 
                                                                          && (schedulerModel.StepScheduleMessageTypeName == null || schedulerModel.StepScheduleMessageTypeName.Equals(x.StepScheduleMessageTypeName, StringComparison.OrdinalIgnoreCase)))
                        .ConfigureAwait(false)).FirstOrDefault();
                    if (model != null)
                    {
                        //Update only if the interval is non-zero. 
                        if (schedulerModel.IntervalInMins > 0)
                        {
                            model.IntervalInMins = schedulerModel.IntervalInMins;
                        }
                        // Each of these three conditional expressions ends with the incoming
                        // value, so the stored LastRunTime, NextRunTime and State are always
                        // replaced by the model's.
                        model.LastRunTime = model.LastRunTime == schedulerModel.LastRunTime ? model.LastRunTime : schedulerModel.LastRunTime;
                        model.NextRunTime = model.NextRunTime == schedulerModel.NextRunTime ? model.NextRunTime : schedulerModel.NextRunTime;
                        model.State = model.State == schedulerModel.State ? model.State : schedulerModel.State;
                        // A null or empty string field on the incoming model keeps the stored
                        // value.
                        if (!string.IsNullOrEmpty(schedulerModel.ActionAndContext))
                        {
                            model.ActionAndContext = schedulerModel.ActionAndContext;
                        }
                        // The stored entry already matched StepName case-insensitively, so this
                        // can only change letter case; stored "Upload" with incoming "upload"
                        // becomes "upload".
                        if (!string.IsNullOrEmpty(schedulerModel.StepName))
                        {
                            model.StepName = schedulerModel.StepName;
                        }
                        if (!string.IsNullOrEmpty(schedulerModel.StepScheduleMessageTypeName))
                        {
                            model.StepScheduleMessageTypeName = schedulerModel.StepScheduleMessageTypeName;
                        }
                        return await storageContext.SchedulerRepository.UpdateAsync(model).ConfigureAwait(false);
                    }
                    // With no match, the incoming model is inserted as passed in, including any
                    // zero interval or empty fields.
                    return await storageContext.SchedulerRepository.InsertAsync(schedulerModel).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e, "Failed to add/update the workflow scheduler with Workflow Uuid:{Uuid}", schedulerModel?.Uuid.ToString());
                return false;
            }
        }

        public async Task<bool> AddOrUpdateAsync(IList<SchedulerModel> schedulerModels)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // The batch path upserts directly, with no merge rules, and treats any
                // non-negative row count as success.
                var rowCount = await storageContext.SchedulerRepository.UpsertManyAsync(schedulerModels).ConfigureAwait(false);
                return rowCount >= 0;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        /// <summary>
        /// Delete schedule
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="stepName"></param>
        /// <returns></returns>
        public async Task<bool> DeleteAsync(Guid uuid, string stepName)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    var models = (await storageContext.SchedulerRepository.GetManyAsync(x => x.Uuid == uuid && x.StepName.Equals(stepName, StringComparison.OrdinalIgnoreCase)).ConfigureAwait(false));
                    if (!models.Any())
                    {
                        return true;
                    }

                    // Any non-negative row count from the delete counts as success. Exceptions are
                    // caught below and turned into false.
                    var rowCount = await storageContext.SchedulerRepository.DeleteManyAsync(models.ToList()).ConfigureAwait(false);
                    return rowCount >= 0;
                }
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e,"Failed to delete the workflow scheduler with Workflow Uuid: '{WorkflowUuid}'", uuid.ToString());
                return false;
            }
        }

        /// <summary>
        /// Delete all schedule
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public async Task<bool> DeleteAsync(Guid uuid)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    var models = (await storageContext.SchedulerRepository.GetManyAsync(x => x.Uuid.Equals(uuid)).ConfigureAwait(false));
                    if (!models.Any())
                    {
                        return true;
                    }

                    var rowCount = await storageContext.SchedulerRepository.DeleteManyAsync(models.ToList()).ConfigureAwait(false);
                    return rowCount >= 0;
                }
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e,"Failed to delete the workflow scheduler with Workflow Uuid: {id}", uuid.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gets the scheduled messages for the given workflow and step
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="stepName">The step name</param>
        /// <returns>The scheduled messages</returns>
        public async Task<List<SchedulerModel>> GetAllAsync(Guid uuid, string stepName)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                var scheduledMessages = await storageContext.SchedulerRepository.GetManyAsync(x => x.Uuid == uuid && x.StepName.Equals(stepName, StringComparison.OrdinalIgnoreCase)).ConfigureAwait(false);
                return scheduledMessages.ToList();
            }
            finally
            {
                storageContext?.Dispose();
            }
        }
    }
}
