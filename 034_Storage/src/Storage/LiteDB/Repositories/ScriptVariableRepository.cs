/*
 * Keeps script variables in a LiteDB collection through the generic repository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class ScriptVariableRepository : GenericRepositoryAsync<ScriptVariableModel>, IScriptVariableRepository 
    {
        public ScriptVariableRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
        public override Task<int> DeleteManyAsync(ICollection<ScriptVariableModel> collection)
        {
            // Same collection filter as the base class.
            return DbSet.DeleteManyAsync(entity => collection.Contains(entity));
        }
    }
}
