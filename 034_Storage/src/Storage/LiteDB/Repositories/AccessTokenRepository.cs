/*
 * Gives access tokens a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class AccessTokenRepository : GenericRepositoryAsync<AccessToken>, IAccessTokenRepository
    {
        public AccessTokenRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
