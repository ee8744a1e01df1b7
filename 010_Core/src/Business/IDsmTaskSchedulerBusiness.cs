/*
 * Business-layer contract for stored DSM task scheduler entries, identified by a scheduler id
 * together with a schedule message type name.
 */
using Core.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Core.Business
{
    public interface IDsmTaskSchedulerBusiness
    {
        Task<DsmTaskSchedulerModel> GetAsync(string schedulerId, string scheduleMessageTypeName);
        Task<IEnumerable<DsmTaskSchedulerModel>> GetAllAsync();
        Task<bool> AddOrUpdateAsync(DsmTaskSchedulerModel schedulerModel);

        Task<bool> DeleteAsync(string schedulerId, string scheduleMessageTypeName);
        /// <summary>
        /// Takes only the scheduler id, unlike the overload above that also takes the message type
        /// name.
        /// </summary>
        Task<bool> DeleteAsync(string schedulerId);
    }
}
