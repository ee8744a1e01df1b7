/*
 * Passes task-scheduler records through to the injected provider, offering add-or-update, deletion
 * by scheduler id with or without a message type name, and lookups.
 */
using Core.Model;
using Core.Provider;
using EnsureThat;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public class DsmTaskSchedulerBusiness : IDsmTaskSchedulerBusiness
    {
        private readonly IDsmTaskScheduleProvider dsmTaskSchedulerProvider;

        public DsmTaskSchedulerBusiness(IDsmTaskScheduleProvider dsmTaskSchedulerProvider)
        {
            this.dsmTaskSchedulerProvider = dsmTaskSchedulerProvider;
        }

        public Task<bool> AddOrUpdateAsync(DsmTaskSchedulerModel schedulerModel)
        {
            // Only this method validates its argument: a null model throws ArgumentNullException
            // here before the provider is called, while the other methods forward nulls unchecked.
            Ensure.That(schedulerModel).IsNotNull();
            return dsmTaskSchedulerProvider.AddOrUpdateAsync(schedulerModel);
        }

        public Task<bool> DeleteAsync(string schedulerId, string scheduleMessageTypeName)
        {
            return dsmTaskSchedulerProvider.DeleteAsync(schedulerId, scheduleMessageTypeName);
        }

        /// <summary>
        /// Overload without a message type name; which records it removes is decided by the
        /// provider.
        /// </summary>
        public Task<bool> DeleteAsync(string schedulerId)
        {
            return dsmTaskSchedulerProvider.DeleteAsync(schedulerId);
        }

        public Task<IEnumerable<DsmTaskSchedulerModel>> GetAllAsync()
        {
            return dsmTaskSchedulerProvider.GetAllAsync();
        }

        public Task<DsmTaskSchedulerModel> GetAsync(string schedulerId, string scheduleMessageTypeName)
        {
            return dsmTaskSchedulerProvider.GetAsync(schedulerId, scheduleMessageTypeName);
        }
    }
}
