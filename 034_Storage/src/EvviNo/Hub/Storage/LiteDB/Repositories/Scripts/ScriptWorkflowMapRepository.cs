/*
 * Stores script-to-workflow map entries in LiteDB. It adds a delete that clears every mapping for
 * a set of workflows and returns how many entries went.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Core.Model.Script;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Scripts
{
    public class ScriptWorkflowMapRepository
        : GenericRepositoryAsync<ScriptWorkflowMapModel>, IScriptWorkflowMapRepository
    {
        public ScriptWorkflowMapRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public Task<int> DeleteManyWorkflowsAsync(IEnumerable<Guid> workflowUuids)
        {
            // Each mapping whose WorkflowUuid is in the set is removed, so one workflow linked to
            // three scripts yields 3.
            return DbSet.DeleteManyAsync(entity => workflowUuids.Contains(entity.WorkflowUuid));
        }
    }
}
