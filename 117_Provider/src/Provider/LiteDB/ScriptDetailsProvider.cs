/*
 * Stores script detail records keyed by a script UUID string and looks them up by one UUID, by
 * many UUIDs or by workflow. Saving a single script either inserts a new record built from the
 * script or updates the existing one. Only after that write succeeds does it replace the script's
 * variables through the injected variable provider. UUID matching ignores case throughout. Methods
 * that call other methods here get a second storage context from those calls.
 */
using Core.Model;
using Core.Model.Script;
using Core.Provider;
using Storage.Common;
using Storage.Contexts;
using Storage.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Script;


namespace Provider.LiteDB
{
    public class ScriptDetailsProvider : IScriptDetailsProvider
    {
        private readonly IDbContext dbContext;
        private readonly IScriptVariableProvider scriptVariableProvider;

        public ScriptDetailsProvider(IScriptVariableProvider scriptVariableProvider, IDbContext dbContext)
        {
            this.scriptVariableProvider = scriptVariableProvider;
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveScriptAsync(Script script, Guid scriptUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var scriptDetailsModel = await this.GetScriptDataAsync(scriptUuid.ToString());
                var isSuccess = false;
                // When no record exists for this UUID, a fresh model is inserted. Otherwise the
                // existing model is changed in place and updated, so it keeps its stored identity.
                if (scriptDetailsModel == null)
                {
                    scriptDetailsModel = script.ToScriptDetailsModel(scriptUuid);
                    isSuccess = await storageContext.ScriptDetailsRepository.InsertAsync(scriptDetailsModel);
                }
                else
                {
                    script.UpdateScriptDetailModel(scriptDetailsModel);
                    isSuccess = await storageContext.ScriptDetailsRepository.UpdateAsync(scriptDetailsModel);
                }
                
                if (isSuccess)
                {
                    // Variables are saved only after the details write succeeds. A variable count
                    // of zero or more counts as success, so a script with no variables still
                    // returns true.
                    isSuccess = await scriptVariableProvider.SaveScriptVariablesAsync(script, scriptUuid) >= 0;
                }

                return isSuccess;
            }
        }

        public async Task<bool> SaveScriptAsync(IList<ScriptDetailsModel> models)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Writes the models as given and does not touch their variables. Any non-negative
                // count, including zero for an empty list, returns true.
                return await storageContext.ScriptDetailsRepository.UpsertManyAsync(models) >= 0;
            }
        }

        public async Task<ScriptDetailsModel> GetScriptDataAsync(string scriptUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Throws if more than one record matches the UUID, since SingleOrDefault allows at
                // most one.
                return (await storageContext.ScriptDetailsRepository.GetManyAsync(s => s.ScriptUuid.Equals(scriptUuid, StringComparison.InvariantCultureIgnoreCase))).SingleOrDefault();
            }
        }

        public async Task<IEnumerable<ScriptDetailsModel>> GetScriptDataAsync(IEnumerable<Guid> scriptUuids)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var scriptUuidsString = scriptUuids.Select(s => s.ToString()).ToList();
                // UUIDs are turned into strings because records keep the UUID as a string, and
                // they are compared here without regard to case.
                return await storageContext.ScriptDetailsRepository.GetManyAsync(s => scriptUuidsString.Contains(s.ScriptUuid, StringComparer.InvariantCultureIgnoreCase))
                   .ConfigureAwait(false);
             }
        }

        public async Task<List<string>> GetAllScriptUuidAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.ScriptDetailsRepository.GetAllAsync()).Select(e => e.ScriptUuid).ToList();
            }
        }

        public async Task<IReadOnlyList<ScriptDetailsModel>> GetAllScriptAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.ScriptDetailsRepository.GetAllAsync()).ToList();
            }
        }

        public async Task<bool> DeleteScriptDetailsAsync(IEnumerable<Guid> scriptUuidsTodelete)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Reads the matching records first and then deletes them. UUIDs with no record are
                // simply skipped, and the result is true whenever the count is not negative.
                var scripts = await this.GetScriptDataAsync(scriptUuidsTodelete).ConfigureAwait(false);
                return await storageContext.ScriptDetailsRepository.DeleteManyAsync(scripts.ToList()).ConfigureAwait(false) >= 0;
            }    
        }

        public async Task<IEnumerable<ScriptDetailsModel>> GetScriptDetailsForWorkflowAsync(Guid workflowUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Finds the workflow's script UUIDs through the map repository, then fetches the
                // detail records for those UUIDs. A workflow with no mappings yields an empty
                // result.
                var map = await storageContext.ScriptWorkflowMapRepository.GetManyAsync(m => m.WorkflowUuid.Equals(workflowUuid))
                    .ConfigureAwait(false);
                var allScriptUuids = map.Select(s => s.ScriptUuid.ToString()).ToList();
                return await storageContext.ScriptDetailsRepository.GetManyAsync(s => allScriptUuids.Contains(s.ScriptUuid, StringComparer.InvariantCultureIgnoreCase)).ConfigureAwait(false);
            }
        }
    }
}
