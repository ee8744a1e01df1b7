/*
 * Stores script detail records in LiteDB through the generic async repository. It replaces the
 * bulk delete so every stored record in the given collection is removed and counted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Scripts
{
    public class ScriptDetailsRepository
        : GenericRepositoryAsync<ScriptDetailsModel>, IScriptDetailsRepository
    {
        public ScriptDetailsRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteManyAsync(ICollection<ScriptDetailsModel> collection)
        {
            return DbSet.DeleteManyAsync(entity => collection.Contains(entity));
        }
    }
}
