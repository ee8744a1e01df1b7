/*
 * Stores database version records in LiteDB, deleting by version value rather than by document id.
 */
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Database
{
    public class DatabaseVersionRepository
        : GenericRepositoryAsync<DatabaseVersionModel>, IDatabaseVersionRepository
    {
        public DatabaseVersionRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(DatabaseVersionModel entity)
        {
            // Every record whose DatabaseVersion equals the entity's is removed. If two records
            // share it, both go and 2 is returned.
            return DbSet.DeleteManyAsync(e => e.DatabaseVersion.Equals(entity.DatabaseVersion));
        }
    }
}
