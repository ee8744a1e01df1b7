using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// scheduler operations
    /// </summary>
    public interface ISchedulerProvider
    {
        /// <summary>
        /// Get a scheduler cache
        /// </summary>
        /// <param name="uuid">Identifier for the scheduler</param>
        /// <param name="stepName">Name of the step to get schedule for</param>
        /// <param name="scheduleMessageTypeName">Name of the message type that the schedule is associated with</param>
        /// <returns>An instance of the schedule model</returns>
        Task<SchedulerModel> GetAsync(Guid uuid, string stepName, string scheduleMessageTypeName);

        /// <summary>
        /// Get all scheduler caches
        /// </summary>
        /// <param name="uuid">Identifier for the scheduler</param>
        /// <param name="stepName">Name of the step to get schedule for</param>
        /// <returns>An instance of list of <see cref="SchedulerModel"/></returns>
        Task<List<SchedulerModel>> GetAllAsync(Guid uuid, string stepName);

        /// <summary>
        /// Get all scheduler caches
        /// </summary>
        /// <returns>Empty List of Zero if there is no schedule defined</returns>
        Task<List<SchedulerModel>> GetAllAsync();

        /// <summary>
        /// Save schedule to cache
        /// </summary>
        /// <param name="schedulerModel"> The domain object to save</param>
        /// <returns>Returns true if the save is successful, else false</returns>
        Task<bool> AddOrUpdateAsync(SchedulerModel schedulerModel);
        
        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="schedulerModels">Instance of <see cref="SchedulerModel"/></param>
        /// <returns>True if all the entries are saved sucessfully, else failse</returns>
        Task<bool> AddOrUpdateAsync(IList<SchedulerModel> schedulerModels);

        /// <summary>
        /// Delete all scheduler caches for the scheduler
        /// </summary>
        /// <param name="uuid">Identifier for the scheduler</param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> DeleteAsync(Guid uuid);

        /// <summary>
        /// Delete scheduler cache for the step
        /// </summary>
        /// <param name="uuid">Identifier for the scheduler</param>
        /// <param name="stepName">Step name to delete schedule for</param>
        /// <returns>True if the operation was successful, if there are no schedule to delete returns false</returns>
        Task<bool> DeleteAsync(Guid uuid, string stepName);
    }
}
