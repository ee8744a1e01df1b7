/*
 * Keeps agent settings in a LiteDB collection, with deletes that work on the Key of each setting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class AgentSettingRepository : GenericRepositoryAsync<AgentSettingModel>, IAgentSettingRepository
    {
        public AgentSettingRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override async Task<int> DeleteAsync(AgentSettingModel entity)
        {
            // Deletes by document id taken from Key and turns the true or false result into a
            // count of 1 or 0.
            return await DbSet.DeleteAsync(entity.Key) ? 1 : 0;
        }

        public override Task<int> DeleteAsync(string entityId)
        {
            // Deletes through a filter on Key instead, returning how many matched.
            return DbSet.DeleteManyAsync(entity => entity.Key.Equals(entityId));
        }

        public Task<int> DeleteAsync(ICollection<string> entitieIds)
        {
            // Adds a batch delete of every setting whose Key is in the given list.
            return DbSet.DeleteManyAsync(entity => entitieIds.Contains(entity.Key));
        }
    }
}
