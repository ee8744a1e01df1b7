using System.Collections.Generic;
using Core.Model;
using System.Threading.Tasks;

namespace Core.Provider
{
    public interface IBaselineStatusProvider
    {
        /// <summary>
        /// Saves Baseline status
        /// </summary>
        /// <returns>Returns true if the agent  is saved, false otherwise</returns>
        Task<bool> SaveBaselineStatusAsync(BaselineStatusModel baselineStatus);

        /// <summary>
        /// Saves baseline statuses
        /// </summary>
        /// <returns>Returns true if the agent is saved, false otherwise</returns>
        Task<bool> SaveBaselineStatusAsync(List<BaselineStatusModel> baselineStatuses);

        /// <summary>
        /// Deletes the single baseline status for the give baseline uuid
        /// </summary>
        /// <param name="baselineId">Baseline uuid to delete</param>
        /// <returns>return true if the baseline is deleted, false otherwise</returns>
        Task<bool> DeleteBaselineStatusAsync(string baselineId);

        /// <summary>
        /// Deletes the baseline statuses for the give baseline uuids
        /// </summary>
        /// <param name="baselineIds">List of baseline uuids to delete</param>
        Task<bool> DeleteBaselineStatusesAsync(IList<string> baselineIds);

        /// <summary>
        /// Gets all the baseline statuses
        /// </summary>
        /// <returns>Return the list of all the baseline statuses</returns>
        Task<List<BaselineStatusModel>> GetBaselineStatusesAsync();

        /// <summary>
        /// Excludes records marked IsRemoved, which the full list includes.
        /// </summary>
        Task<List<BaselineStatusModel>> GetNonRemovedBaselineStatusesAsync();

        /// <summary>
        /// Gets the baseline status
        /// </summary>
        /// <returns>Return the model for given baseline id</returns>
        Task<BaselineStatusModel> GetBaselineStatusAsync(string baselineId);
    }
}
