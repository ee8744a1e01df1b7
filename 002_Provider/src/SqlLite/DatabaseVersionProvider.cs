/*
 * Keeps the database schema version as a single row in the databaseVersions table and reads it
 * back as a DatabaseVersionModel. Both methods hold the shared Helper.AgentDatabaseSemaphore for
 * all of their database work and release it in finally. Saving replaces the first existing row
 * with a new one built from the model, and reading returns null when the table is empty.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Provider.SqlLite
{
    public class DatabaseVersionProvider
    {
        private readonly IHelper helper;

        public DatabaseVersionProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// SaveDatabaseVersion
        /// </summary>
        /// <param name="databaseVersion"></param>
        /// <returns></returns>
        public virtual bool SaveDatabaseVersion(DatabaseVersionModel databaseVersion)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var db = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Remove the existing version and add the new one
                    var dbVersion = db.databaseVersions.Select(pex => pex).FirstOrDefault();
                    if (dbVersion != null)
                    {
                        db.databaseVersions.Remove(dbVersion);
                    }
                    // The removal is committed on its own before the new row is added, so deleting
                    // the old version and inserting the new one are two separate writes. Example:
                    // with version 1 stored, saving 2 deletes the row for 1 here and then inserts
                    // 2.
                    var _ = db.SaveChanges();

                    var entity = MapToEntity(databaseVersion);
                    db.databaseVersions.AddOrUpdate(entity);

                    // The result reflects only the insert; the count from the earlier removal is
                    // discarded.
                    return db.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// GetDatabaseVersion
        /// </summary>
        /// <returns></returns>
        public virtual DatabaseVersionModel GetDatabaseVersion()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var db = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var dbVersionEntity = db.databaseVersions.Select(pex => pex).FirstOrDefault();
                    // An empty table gives null from FirstOrDefault, and the mapper passes that
                    // back as null.
                    return MapEntitytoModel(dbVersionEntity);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }            
        }

        private static databaseVersion MapToEntity(DatabaseVersionModel model)
        {
            databaseVersion entity = new databaseVersion();
            if (model == null)
            {
                return null;
            }
            entity.VersionId = model.DatabaseVersion;
            return entity;
        }

        private DatabaseVersionModel MapEntitytoModel(databaseVersion entity)
        {
            DatabaseVersionModel databaseVersion = new DatabaseVersionModel();
            if (entity == null)
            {
                return null;
            }
            databaseVersion.DatabaseVersion = entity.VersionId;
            return databaseVersion;
        }
    }
}
