/*
 * Stores execution details per script UUID, expecting one record per script. The single save looks
 * up an existing record and either inserts the model or merges it into the stored one before
 * updating; it returns 1 on success and 0 otherwise. The list save returns the repository count
 * unchanged. Deletion reads the matching records first and then removes them.
 */
using Core.Model;
using Core.Provider;
using Storage.Common;
using Storage.Contexts;
using Storage.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.LiteDB
{
    public class ScriptExecutionDetailsProvider : IScriptExecutionDetailsProvider
    {
        private readonly IDbContext dbContext;

        public ScriptExecutionDetailsProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<int> SaveExecutionDetailsAsync(ScriptExecutionDetailsModel scriptExecutionDetailsModel)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The lookup opens its own storage context through GetScriptExecutionDetailAsync
                // and throws if more than one record shares the UUID.
                var exsitingExecutionDetails = await this.GetScriptExecutionDetailAsync(scriptExecutionDetailsModel.ScriptUuid);

                if (exsitingExecutionDetails == null)
                {
                    var isSuccess = await storageContext.ScriptExecutionDetailsRepository.InsertAsync(scriptExecutionDetailsModel);
                    return isSuccess ? 1 : 0;
                }
                
                // The stored record is updated from the incoming model rather than replaced, so
                // the incoming model itself is never written in this branch.
                exsitingExecutionDetails.UpdateScriptExecutionDetail(scriptExecutionDetailsModel);

                return await storageContext.ScriptExecutionDetailsRepository.UpdateAsync(exsitingExecutionDetails) ? 1 : 0;
                
            }            
        }

        public async Task<int> SaveExecutionDetailsAsync(IList<ScriptExecutionDetailsModel> scriptExecutionDetailsModels)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ScriptExecutionDetailsRepository.UpsertManyAsync(scriptExecutionDetailsModels);
            }
        }

        public async Task<ScriptExecutionDetailsModel> GetScriptExecutionDetailAsync(string scriptUuid) 
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.ScriptExecutionDetailsRepository.GetManyAsync(s => s.ScriptUuid.Equals(scriptUuid, System.StringComparison.InvariantCultureIgnoreCase)))
                    .SingleOrDefault();
            }
        }

        public async Task<IEnumerable<ScriptExecutionDetailsModel>> GetScriptExecutionDetailAsync(IEnumerable<System.Guid> scriptUuids)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var scriptUuidsString = scriptUuids.Select(s => s.ToString()).ToList();
                // Unlike the single lookup, this match is case-sensitive. Stored UUIDs are found
                // only if they use the same lower-case form that Guid.ToString produces.
                return await storageContext.ScriptExecutionDetailsRepository.GetManyAsync(se => scriptUuidsString.Contains(se.ScriptUuid))
                    .ConfigureAwait(false);
            }
        }

        public async Task<bool> DeleteScriptExecutionDetailsAsync(IEnumerable<System.Guid> scriptUuidsTodelete)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var details = await this.GetScriptExecutionDetailAsync(scriptUuidsTodelete).ConfigureAwait(false);
                // Returns true for any non-negative count, including when none of the UUIDs had a
                // record.
                return await storageContext.ScriptExecutionDetailsRepository.DeleteManyAsync(details.ToList()).ConfigureAwait(false) >= 0;
            }
        }
    }
}
