/*
 * Gives app metadata a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class AppMetaDataRepository : GenericRepositoryAsync<AppMetadataModel>, IAppMetaDataRepository
    {
        public AppMetaDataRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
