/*
 * Stores, reads and deletes baseline status rows in the agent's SQLite database, opening one
 * short-lived entity context per call. Each public database method holds the shared static
 * AgentDatabaseSemaphore for the whole call and releases it in finally. Lookups load the table
 * into memory and match on BaselineId, a Guid. The delete methods compare it as text, while the
 * get and save paths compare it as a parsed Guid. Every save path funnels through
 * BuildBaselineStatusEntity, which adds a new entity or overwrites an existing one, and then
 * commits once, so a list save writes all items in a single SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
    public class BaselineStatusProvider
    {
        /// <summary>
        /// Passed to every new database context this class opens.
        /// </summary>
        private readonly IHelper helper;

        public BaselineStatusProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Delete Baseline status
        /// </summary>
        /// <param name="baselineId"></param>
        public bool DeleteBaselineStatus(string baselineId)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // BaselineId is compared through Guid.ToString, which yields lowercase
                    // hyphenated text, so an id passed in uppercase or with braces matches no row
                    // and the method returns false.
                    var baselineStatus = dbEntities.BaselineStatuses.ToList().FirstOrDefault(entity => entity.BaselineId.ToString().Equals(baselineId));
                    if (baselineStatus == null)
                    {
                        // Nothing to delete: returns false without calling SaveChanges.
                        return false;
                    }

                    dbEntities.BaselineStatuses.Remove(baselineStatus);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Removes every row whose BaselineId text appears in baselineIds, using the same lowercase
        /// hyphenated string compare as the single delete; ids with no row are ignored, and when
        /// nothing matches SaveChanges affects no rows and the result is false.
        /// </summary>
        public bool DeleteBaselineStatuses(List<string> baselineIds)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The table is loaded first so Contains runs in memory; Where is lazy and is
                    // enumerated by RemoveRange on the next line.
                    var toRemove = dbEntities.BaselineStatuses.ToList().Where(status => baselineIds.Contains(status.BaselineId.ToString())); 
                    dbEntities.BaselineStatuses.RemoveRange(toRemove);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns matching BaselineStatus from sqlite DB
        /// </summary>
        /// <param name="baselineId"></param>
        /// <returns></returns>
        public BaselineStatusModel GetBaselineStatus(string baselineId)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The id is parsed as a Guid inside the predicate, once per row. Any format
                    // Guid accepts will match, unlike the text compare in the delete methods, and
                    // text that is not a Guid throws FormatException when the table has rows.
                    var baselineStatus = dbEntities.BaselineStatuses.ToList().FirstOrDefault(entity => entity.BaselineId.Equals(new Guid(baselineId.ToString(CultureInfo.InvariantCulture))));
                    // Returns null when no row matches; otherwise the entity is converted to a
                    // model.
                    return baselineStatus?.ToBaselineStatusModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Get all BaselineStatuses stored in sqlite DB
        /// </summary>
        /// <returns></returns>
        public List<BaselineStatusModel> GetBaselineStatuses()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The table is copied into a list before conversion, so each
                    // ToBaselineStatusModel call runs in memory; an empty table gives an empty
                    // list.
                    return (from e in dbEntities.BaselineStatuses.ToList()
                            select e.ToBaselineStatusModel()).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Save BaselineStatuses to sqlite DB
        /// </summary>
        /// <param name="baselineStatuses"></param>
        public bool SaveBaselineStatus(List<BaselineStatusModel> baselineStatuses)
        {
            // A null list is rejected before the lock is taken. An empty list queues nothing, so
            // SaveChanges affects no rows and the method returns false.
            if (baselineStatuses == null)
            {
                throw new ArgumentNullException("baselineStatuses");
            }

            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Each item is upserted into the same context; nothing is written until the
                    // single SaveChanges below.
                    foreach (var baselineStatus in baselineStatuses)
                    {
                        BuildBaselineStatusEntity(dbEntities, baselineStatus);
                    }
                    // One commit for the whole batch; true when at least one row was inserted or
                    // changed.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Save BaselineStatus to Sqlite DB
        /// </summary>
        /// <param name="baselineStatus"></param>
        public bool SaveBaselineStatus(BaselineStatusModel baselineStatus)
        {
            if (baselineStatus == null)
            {
                throw new ArgumentNullException(nameof(baselineStatus), "BaselineStatus argument is null");
            }

            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    BuildBaselineStatusEntity(dbEntities, baselineStatus);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Wrapper To Async Implementation to Support Targeted Report calls
        /// </summary>
        /// <param name="baselineStatus"></param>
        /// <returns></returns>
        public Task<bool> SaveBaselineStatusAsync(BaselineStatusModel baselineStatus)
        {
            // Because this method is not async, the null check throws straight to the caller
            // instead of being stored in the returned Task.
            if (baselineStatus == null)
            {
                throw new ArgumentNullException(nameof(baselineStatus), "BaselineStatus argument cannot be null.");
            }

            // The argument has been checked, so the async save can run without a further null
            // test.
            return SaveBaselineStatusInternalAsync(baselineStatus);
        }

        /// <summary>
        /// Asynchronously save/update a single baseline status model to the SQLite database.
        /// </summary>
        /// <param name="baselineStatus"></param>
        /// <returns></returns>
        public async Task<bool> SaveBaselineStatusInternalAsync(BaselineStatusModel baselineStatus)
        {
            // Wait blocks the calling thread synchronously before the first await; the lock is
            // held until the awaited save completes and finally runs.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    BuildBaselineStatusEntity(dbEntities, baselineStatus);
                    // True when the asynchronous commit reports at least one affected row.
                    return (await dbEntities.SaveChangesAsync()) > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Upsert a single baseline status row into the 'BaselineStatus' table.
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <param name="baselineStatus"></param>
        private void BuildBaselineStatusEntity(awWindowsAgentProviderDbEntities dbEntities, BaselineStatusModel baselineStatus)
        {
            // The model's BaselineId is turned to text and parsed back into a Guid for each loaded
            // row; the first row with an equal Guid is the one updated.
            var baselineStatusEntity = dbEntities.BaselineStatuses.ToList().FirstOrDefault(entity => entity.BaselineId.Equals(new Guid(baselineStatus.BaselineId.ToString())));
            // No stored row for this BaselineId, so the model is converted with ToBaselineStatus
            // and queued for insert.
            if (baselineStatusEntity == null)
            {
                //New entry
                baselineStatusEntity = baselineStatus.ToBaselineStatus();

                dbEntities.BaselineStatuses.Add(baselineStatusEntity);
            }
            else
            {
                //Update entry
                dbEntities.BaselineStatuses.Attach(baselineStatusEntity);
                // Every stored column is overwritten from the model. Enum fields are stored as
                // ints and the version as long, so the whole row reflects the latest model rather
                // than only the status.
                baselineStatusEntity.Status = (int)baselineStatus.Status;
                baselineStatusEntity.BaselineType = (int)baselineStatus.BaselineType;
                baselineStatusEntity.LastAppliedDate = baselineStatus.LastAppliedDate;
                baselineStatusEntity.BaselineHash = baselineStatus.BaselineHash;
                baselineStatusEntity.HashAlgorithmType = (int)baselineStatus.HashType;
                baselineStatusEntity.BaselineVersion = (long)baselineStatus.BaselineVersion;
                baselineStatusEntity.LastReappliedDate = baselineStatus.LastReappliedDate;
                baselineStatusEntity.ComplianceStatus = (int)baselineStatus.ComplianceStatus;
                // The row's Id is also replaced with the model's Id, cast to long, while the row
                // is matched by BaselineId rather than Id.
                baselineStatusEntity.Id = (long)baselineStatus.Id;
            }
        }
    }
}
