/*
 * Stores script execution details in LiteDB through the generic async repository. It replaces the
 * bulk delete so every stored record that the given collection contains is removed, returning the
 * count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Scripts
{
    public class ScriptExecutionDetailsRepository
        : GenericRepositoryAsync<ScriptExecutionDetailsModel>, IScriptExecutionDetailsRepository
    {
        public ScriptExecutionDetailsRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteManyAsync(ICollection<ScriptExecutionDetailsModel> collection)
        {
            return DbSet.DeleteManyAsync(entity => collection.Contains(entity));
        }
    }
}
