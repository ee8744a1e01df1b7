/*
 * Keeps the variables of each script, found by its UUID string. Saving one script removes every
 * stored variable for that UUID and then writes the script's current variables, so afterwards the
 * stored set matches that script. The other methods read variables by one or many UUIDs, or delete
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Script;
using Core.Model;
using Core.Provider;
using Storage.Common;
using Storage.Contexts;
using Storage.Repositories;

namespace Provider.LiteDB
{
    public class ScriptVariableProvider : IScriptVariableProvider
    {
        private readonly IDbContext dbContext;

        public ScriptVariableProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        // Upsert is done for Script Variables instead of Save.
        // This is due to the fact that we delete the existing variables and add the new
        // incoming list every time. So real Upsert is not occurring here.
        public async Task<int> SaveScriptVariablesAsync(Script script, Guid scriptUuid)
        {
            using(var storageContext = dbContext.GetAsyncStorageContext())
            {
                // The lookup ignores case, so stored variables are cleared whatever the casing of
                // their UUID before the new list goes in.
                var variables = await storageContext.ScriptVariableRepository.GetManyAsync(sv => sv.ScriptUuid.Equals(scriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase));
                var existingVariables = variables.ToList();
                if (existingVariables.Any())
                {
                    await storageContext.ScriptVariableRepository.DeleteManyAsync(existingVariables);
                    // The list is cleared so that, when the script has no variables, the upsert
                    // below writes nothing instead of re-adding the rows just deleted.
                    existingVariables.Clear();
                }
               
                if (script.ScriptVariables != null && script.ScriptVariables.Any())
                {
                    existingVariables = script.ToScriptVariableModel(scriptUuid);
                }

                // Returns the repository count. ScriptDetailsProvider treats any count of zero or
                // more as success, which covers the empty-list case.
                return await storageContext.ScriptVariableRepository.UpsertManyAsync(existingVariables);
            }
        }

        public async Task<int> SaveScriptVariablesAsync(IList<ScriptVariableModel> models)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ScriptVariableRepository.UpsertManyAsync(models);
            }
        }

        public async Task<List<ScriptVariableInfo>> GetScriptVariableInfoAsync(string scriptUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.ScriptVariableRepository.GetManyAsync(sv => sv.ScriptUuid.Equals(scriptUuid, StringComparison.InvariantCultureIgnoreCase));
                List<ScriptVariableInfo> scriptVariableInfos = new List<ScriptVariableInfo>();
                // Only name and value are copied into each info. A UUID with no variables gives an
                // empty list, not null.
                foreach (ScriptVariableModel model in models)
                {
                    var variable = new ScriptVariableInfo { Name = model.Name, Value = model.Value };
                    scriptVariableInfos.Add(variable);
                }

                return scriptVariableInfos;
            }
        }

        public async Task<IEnumerable<ScriptVariableModel>> GetScriptVariableInfoAsync(IEnumerable<Guid> scriptUuids)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var scriptUuidString = scriptUuids.Select(s => s.ToString()).ToList();
                // Unlike the single-UUID lookup, this match is case-sensitive and relies on stored
                // UUIDs using the lower-case Guid.ToString form.
                return await storageContext.ScriptVariableRepository.GetManyAsync(sv => scriptUuidString.Contains(sv.ScriptUuid)).ConfigureAwait(false);               
            }
        }

        public async Task<bool> DeleteScriptVariablesAsync(IEnumerable<Guid> scriptUuidsTodelete)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var variables = await this.GetScriptVariableInfoAsync(scriptUuidsTodelete).ConfigureAwait(false);
                // Deletes exactly the variables found by the case-sensitive lookup above and
                // returns true for any non-negative count.
                return await storageContext.ScriptVariableRepository.DeleteManyAsync(variables.ToList()).ConfigureAwait(false) >= 0;
            }
        }
    }
}
