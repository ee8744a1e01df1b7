/*
 * Persists BitLocker protector records in the agent's SQLite database and reads or removes them.
 * Each database method takes the shared static AgentDatabaseSemaphore, opens its own entity
 * context from the injected helper, and releases the lock in finally. Saves go through Entity
 * Framework's AddOrUpdate, which matches on the entity key and either inserts or overwrites. Reads
 * convert each entity with MapEntityToModel. The status read filters in memory by comparing the
 * stored Status text with the enum's name, ignoring case. MapToEntity and MapEntityToModel copy
 * the same six fields in opposite directions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;

namespace Provider.SqlLite
{
    public class BitLockerProtectorProvider
    {
        /// <summary>
        /// Passed to every new database context this class opens.
        /// </summary>
        private readonly IHelper helper;
        public BitLockerProtectorProvider(IHelper helper)
        {
            this.helper = helper;
        }

        public bool SaveBitLockerProtector(BitLockerProtectorModel bitLockerProtectorModel)
        {
            // A null model returns false without taking the lock or touching the database.
            if (bitLockerProtectorModel == null)
            {
                return false;
            }
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var key = MapToEntity(bitLockerProtectorModel);
                    // AddOrUpdate from System.Data.Entity.Migrations looks up the entity by its
                    // key and inserts it when absent, otherwise overwrites the stored values with
                    // this one's.
                    dbEntities.BitLockerProtectors.AddOrUpdate(key);
                    // True when SaveChanges reports at least one affected row.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }

        }

        public List<BitLockerProtectorModel> GetBitLockerProtectorModel(BitlockerProtectorStatus status)
        {
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var bitLockerProtectorModels = new List<BitLockerProtectorModel>();
                    // The query is run by the foreach while the context is still open; every row
                    // is converted and then filtered in memory.
                    var bitLockerProtectors = from pex in dbEntities.BitLockerProtectors select pex;
                    foreach (var protector in bitLockerProtectors)
                    {
                        var bitLockerprotectorModel = MapEntityToModel(protector);
                        // status.ToString() gives the enum member's name, or its number when the
                        // value has no name, and this is compared with the stored Status text
                        // ignoring case.
                        if (bitLockerprotectorModel.Status.Equals(status.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            bitLockerProtectorModels.Add(bitLockerprotectorModel);
                        }
                    }
                    // Empty list when no stored protector has the requested status.
                    return bitLockerProtectorModels;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns every stored protector as a model, or an empty list when the table is empty.
        /// </summary>
        public IList<BitLockerProtectorModel> GetBitLockerProtectorModels()
        {
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var bitLockerProtectorModels = new List<BitLockerProtectorModel>();
                    var bitLockerProtectors = from pex in dbEntities.BitLockerProtectors select pex;
                    foreach (var protector in bitLockerProtectors)
                    {
                        var bitLockerprotectorModel = MapEntityToModel(protector);
                        bitLockerProtectorModels.Add(bitLockerprotectorModel);
                    }
                    return bitLockerProtectorModels;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool RemoveProtectorForId(string id)
        {
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var bitLockerProtectors = from pex in dbEntities.BitLockerProtectors select pex;
                    // All rows are loaded with ToList and matched in memory; ProtectorId is
                    // compared ignoring case, so every row with that id in any casing is removed.
                    foreach (
                        var bitLockerProtectorEntity in
                            bitLockerProtectors.ToList().Where(
                                bitLockerProtectorEntity =>
                                    bitLockerProtectorEntity.ProtectorId.Equals(id, StringComparison.OrdinalIgnoreCase)))
                    {
                        dbEntities.BitLockerProtectors.Remove(bitLockerProtectorEntity);
                    }
                    // False when no row matched the id, since nothing was queued for deletion.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool RemoveAllProtectors()
        {
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Every row in the table is selected; there is no filter.
                    var bitLockerProtectors = from pex in dbEntities.BitLockerProtectors select pex;
                    foreach (var bitLockerProtectorEntity in bitLockerProtectors)
                    {
                        // Each row is marked for deletion as it is read; all deletions are
                        // committed together by the single SaveChanges below.
                        dbEntities.BitLockerProtectors.Remove(bitLockerProtectorEntity);
                    }
                    // An already empty table gives no affected rows, so the result is false.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Builds a new, untracked entity with the model's six fields; AddOrUpdate then resolves it
        /// against the stored row by key.
        /// </summary>
        private static BitLockerProtector MapToEntity(BitLockerProtectorModel model)
        {
            var bitLockerProtector = new BitLockerProtector
            {
                ProtectorId = model.ProtectorId,
                GenerationTime = model.GenerationTime,
                GracePeriod = model.GracePeriod,
                RotationPeriod = model.RotationPeriod,
                Status = model.Status,
                Type = model.Type,
            };
            return bitLockerProtector;
        }

        /// <summary>
        /// Copies the same six fields back into a model, so a save followed by a read returns the
        /// same values.
        /// </summary>
        private static BitLockerProtectorModel MapEntityToModel(BitLockerProtector entity)
        {
            var model = new BitLockerProtectorModel
            {
                ProtectorId = entity.ProtectorId,
                GenerationTime = entity.GenerationTime,
                GracePeriod = entity.GracePeriod,
                RotationPeriod = entity.RotationPeriod,
                Status = entity.Status,
                Type = entity.Type,
            };
            return model;
        }
    }
}
