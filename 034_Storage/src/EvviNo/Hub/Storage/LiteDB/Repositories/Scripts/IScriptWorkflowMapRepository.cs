using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model.Script;
using Storage.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Scripts
{
    /// <summary>
    /// Extends the generic script-workflow map contract with a bulk delete by workflow uuid that
    /// returns the count removed.
    /// </summary>
    public interface IScriptWorkflowMapRepository : IGenericRepositoryAsync<ScriptWorkflowMapModel>
    {
        Task<int> DeleteManyWorkflowsAsync(IEnumerable<Guid> workflowUuids);
    }
}
