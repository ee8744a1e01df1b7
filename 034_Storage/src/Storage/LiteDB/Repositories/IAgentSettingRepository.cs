/*
 * Extends the generic agent setting contract with a delete by a set of setting ids, returning the
 * count removed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IAgentSettingRepository : IGenericRepositoryAsync<AgentSettingModel>
    {
        Task<int> DeleteAsync(ICollection<string> entitieIds);
    }
}
