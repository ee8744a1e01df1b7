/*
 * Reads and upserts baseline concurrency status rows in the agent's SQLite database, using an
 * entity context built from the injected helper. Every public method takes the shared static
 * Helper.AgentDatabaseSemaphore, opens a short-lived context, and releases the semaphore in a
 * finally block. Calls from this class and from any other code using that semaphore therefore run
 * one at a time. The two save methods look up an existing row by Id and add a new entity when none
 * matches. When a row is found, they copy only the status and process type onto it before
 * committing.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using Storage.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.SqlLite
{
    public class BaselineConcurrencyStatusProvider
    {
        /// <summary>
        /// Passed to every new database context this class opens.
        /// </summary>
        private readonly IHelper helper;

        public BaselineConcurrencyStatusProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Get concurrent baseline status details.
        /// </summary>
        /// <returns></returns>
        public IList<BaselineConcurrencyStatusModel> GetBaselineConcurrencyStatuses()
        {
            // The semaphore is static and shared, so this blocks until no other database call
            // holding it is running; the finally below releases it even when the query or mapping
            // throws.
            Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The whole table is copied into a list before each entity is converted, so
                    // the conversion runs in memory rather than inside the query; an empty table
                    // gives an empty list.
                    return dbEntities.BaselineConcurrencyStatuses.ToList().Select(entity => entity.ToBaselineConcurrencyStatusModel()).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Save concurrent baseline status in SqLite table.
        /// </summary>
        /// <param name="baselineConcurrencyStatus"></param>
        /// <returns></returns>
        public bool SaveBaselineConcurrencyStatus(BaselineConcurrencyStatusModel baselineConcurrencyStatus)
        {
            // A null model is rejected before the semaphore is taken, so a bad argument never
            // holds the lock.
            Enforce.NotNull(baselineConcurrencyStatus, nameof(baselineConcurrencyStatus));

            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Every row is loaded and matched in memory by Id; only the first match is
                    // used.
                    var baselineStatusEntity = dbEntities.BaselineConcurrencyStatuses.ToList().FirstOrDefault(entity => entity.Id.Equals(baselineConcurrencyStatus.Id));
                    // No stored row has this Id, so the model is converted to a new entity and
                    // queued for insert.
                    if (baselineStatusEntity == null)
                    {
                        //New entry
                        baselineStatusEntity = baselineConcurrencyStatus.ToBaselineConcurrencyStatus();

                        dbEntities.BaselineConcurrencyStatuses.Add(baselineStatusEntity);
                    }
                    else
                    {
                        //Update entry
                        dbEntities.BaselineConcurrencyStatuses.Attach(baselineStatusEntity);

                        // On an existing row only ProcessStatus and ProcessType change, stored as
                        // the int values of the model's enums; any other field in the model is not
                        // written on update.
                        baselineStatusEntity.ProcessStatus = (int)baselineConcurrencyStatus.Status;
                        baselineStatusEntity.ProcessType = (int)baselineConcurrencyStatus.ProcessType;
                    }

                    // Returns true only when SaveChanges reports at least one affected row, so a
                    // save that writes nothing returns false.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Save concurrent baseline status in SqLite table using Async.
        /// </summary>
        /// <param name="baselineConcurrencyStatus"></param>
        /// <returns></returns>
        public async Task<bool> SaveBaselineConcurrencyStatusAsync(BaselineConcurrencyStatusModel baselineConcurrencyStatus)
        {
            Enforce.NotNull(baselineConcurrencyStatus, nameof(baselineConcurrencyStatus));

            // Wait is synchronous, so the calling thread blocks until the lock is free before any
            // awaited work starts; the lock then stays held across the await below.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // AsEnumerable streams rows into memory and stops at the first Id match
                    // instead of copying the whole table into a list first.
                    var baselineStatusEntity = dbEntities.BaselineConcurrencyStatuses.AsEnumerable().FirstOrDefault(entity => entity.Id.Equals(baselineConcurrencyStatus.Id));
                    if (baselineStatusEntity == null)
                    {
                        //New entry
                        baselineStatusEntity = baselineConcurrencyStatus.ToBaselineConcurrencyStatus();

                        dbEntities.BaselineConcurrencyStatuses.Add(baselineStatusEntity);
                    }
                    else
                    {
                        //Update entry
                        dbEntities.BaselineConcurrencyStatuses.Attach(baselineStatusEntity);

                        // Same rule as the synchronous save: only status and process type are
                        // copied onto the existing row, as ints.
                        baselineStatusEntity.ProcessStatus = (int)baselineConcurrencyStatus.Status;
                        baselineStatusEntity.ProcessType = (int)baselineConcurrencyStatus.ProcessType;
                    }

                    // The finally runs after this await completes, so the semaphore is released
                    // only once the asynchronous save has finished or thrown.
                    return await dbEntities.SaveChangesAsync() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
