using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Schedule Provider
    /// </summary>
    public interface IDsmTaskScheduleProvider
    {
        /// <summary>
        /// Get domain object from the repository
        /// </summary>
        /// <param name="scheduleId">Identifier for the schedule</param>
        /// <param name="scheduleMessageTypeName">Name of the message type that the schedule is associated with</param>
        /// <returns>An instance of the schedule model</returns>
        Task<DsmTaskSchedulerModel> GetAsync(string scheduleId, string scheduleMessageTypeName);

        /// <summary>
        /// Get all domain objects from the repository
        /// </summary>
        /// <returns>An instance of the schedule models</returns>
        Task<IEnumerable<DsmTaskSchedulerModel>> GetAllAsync();

        /// <summary>
        /// Convenience method to add model
        /// </summary>
        /// <param name="schedulerModel">Instance of <see cref="DsmTaskSchedulerModel"/></param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> AddOrUpdateAsync(DsmTaskSchedulerModel schedulerModel);

        /// <summary>
        /// Delete domain specific object from the repository
        /// </summary>
        /// <param name="scheduleId">Identifier for the schedule</param>
        /// <param name="scheduleMessageTypeName">Name of the message type that the schedule is associated with</param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> DeleteAsync(string scheduleId, string scheduleMessageTypeName);

        /// <summary>
        /// Delete domain specific object from the repository
        /// </summary>
        /// <param name="scheduleId">Identifier for the schedule</param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> DeleteAsync(string scheduleId);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="schedulerModels">Many instances of <see cref="DsmTaskSchedulerModel"/></param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> SaveAsync(ICollection<DsmTaskSchedulerModel> schedulerModels);
    }
}
