/*
 * Stores user map records in LiteDB, keyed by the string UserUuid. It adds a lookup of one user by
 * Guid.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Setting
{
    [ExcludeFromCodeCoverage]
    public class UserMapRepository
        : GenericRepositoryAsync<UserMapModel>, IUserMapRepository
    {
        static UserMapRepository()
        {
            // Makes the string UserUuid the document id in the global mapper, once, before the
            // first instance is built.
            BsonMapper.Global.Entity<UserMapModel>().Id(oid => oid.UserUuid, true);
        }

        public UserMapRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public async Task<UserMapModel> GetUserByUserUuidAsync(Guid userUuid)
        {
            // The stored UserUuid text is parsed as a Guid and compared with userUuid. The first
            // matching record is returned.
            return await DbSet.FindOneAsync(model => Guid.Parse(model.UserUuid) == userUuid).ConfigureAwait(false);
        }
    }
}
