/*
 * Keeps links between a script id and a workflow id, and answers lookups by either id or by both.
 * Each method opens and disposes its own storage context, and no lock is taken here. Saving first
 * looks up the exact pair and inserts only when none is found, so saving the same pair twice in
 * sequence leaves one stored link and returns true both times.
 */
namespace EvviNo.Hub.Storage.LiteDB.Providers.Providers.Scripts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Core.Model.Script;
    using Core.Provider.Scripts;

    using Provider.LiteDB;

    using global::Storage.Contexts;
    using global::Storage.Repositories;

    /// <summary>
    /// Implements the methods defined by <see cref="IScriptWorkflowMapProvider"/> interface using the Litedb.
    /// </summary>
    public class ScriptWorkflowMapProvider : IScriptWorkflowMapProvider
    {
        /// <summary>
        /// Source of the per-call storage contexts.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptWorkflowMapProvider"/> class.
        /// </summary>
        /// <param name="dbContext">LiteDb Context.</param>
        public ScriptWorkflowMapProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <inheritdoc/>
        public async Task<bool> SaveScriptWorkflowMapAsync(Guid scriptUuid, Guid workflowUuid)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            // The lookup runs through GetScriptWorkflowMapAsync, which opens its own context; the
            // context opened above is used only for the insert.
            var map = await this.GetScriptWorkflowMapAsync(scriptUuid, workflowUuid).ConfigureAwait(continueOnCapturedContext: false);
            if (map == null)
            {
                ScriptWorkflowMapModel model = new()
                {
                    ScriptUuid = scriptUuid,
                    WorkflowUuid = workflowUuid
                };
                return await storageContext.ScriptWorkflowMapRepository.InsertAsync(model).ConfigureAwait(continueOnCapturedContext: false);
            }

            return true;
        }

        /// <inheritdoc/>
        public async Task<ScriptWorkflowMapModel?> GetScriptWorkflowMapAsync(Guid scriptUuid, Guid workflowUuid)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var map = await storageContext.ScriptWorkflowMapRepository.GetManyAsync(m => m.ScriptUuid.Equals(scriptUuid)
                                                                            && m.WorkflowUuid.Equals(workflowUuid)).ConfigureAwait(continueOnCapturedContext: false);
            // If several rows match the pair, the first one is returned; no match gives null.
            return map.FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<ScriptWorkflowMapModel>> GetAllWorkflowMapAsync(Guid workflowUuid)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            return await storageContext.ScriptWorkflowMapRepository.GetManyAsync(m => m.WorkflowUuid.Equals(workflowUuid)).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteWorkflowMapAsync(Guid workflowUuid)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var result = await this.GetAllWorkflowMapAsync(workflowUuid).ConfigureAwait(continueOnCapturedContext: false);
            // Every map found carries the requested workflow id, so this list repeats that one id
            // once per map and is empty when no map matches. The count returned by the repository
            // call counts as success when it is zero or more.
            var resultUuids = result.Select(c => c.WorkflowUuid).ToList();
            return await storageContext.ScriptWorkflowMapRepository.DeleteManyWorkflowsAsync(resultUuids).ConfigureAwait(continueOnCapturedContext: false) >= 0;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<ScriptWorkflowMapModel>> GetAllScriptMapAsync(Guid scriptUuid)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            return await storageContext.ScriptWorkflowMapRepository.GetManyAsync(m => m.ScriptUuid.Equals(scriptUuid)).ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
