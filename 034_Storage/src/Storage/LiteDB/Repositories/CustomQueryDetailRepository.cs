/*
 * Keeps custom query details in a LiteDB collection keyed by CompositeKey. Deletes match a Uuid
 * together with a user SID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class CustomQueryDetailRepository : GenericRepositoryAsync<CustomQueryDetailModel>, ICustomQueryDetailRepository 
    {
        static CustomQueryDetailRepository()
        {
            // Runs once before the type is first used and makes CompositeKey the document id on
            // the global mapper, with auto-id enabled.
            BsonMapper.Global.Entity<CustomQueryDetailModel>().Id(oid => oid.CompositeKey, true);
        }

        public CustomQueryDetailRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    
        public override Task<int> DeleteAsync(CustomQueryDetailModel entity)
        {
            // Removes records with both the same Uuid and the same UserSid, so the same Uuid under
            // other users stays.
            return DbSet.DeleteManyAsync(e => e.Uuid == (entity.Uuid) && e.UserSid == (entity.UserSid));
        }

        public Task<int> DeleteAsync(ICollection<string> uuids, string userSid)
        {
            // Batch form: any Uuid in the list, limited to the one given user.
            return DbSet.DeleteManyAsync(e => uuids.Contains(e.Uuid) && e.UserSid == userSid);
        }
    }
}
