/*
 * Extends the generic sensor value contract with a delete by attribute uuids, limited to one user
 * sid.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IDeviceSensorValueRepository : IGenericRepositoryAsync<DeviceSensorValueModel>
    {
        Task<int> DeleteAsync(ICollection<string> uuids, string userSid);
    }
}
