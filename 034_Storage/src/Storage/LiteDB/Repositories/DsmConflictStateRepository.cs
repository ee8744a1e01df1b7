/*
 * Gives conflict state records a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class DsmConflictStateRepository : GenericRepositoryAsync<DsmConflictStateModel>, IDsmConflictStateRepository
    {
        public DsmConflictStateRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
