using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Provider
{
    /// <summary>
    /// Each status is keyed by ConfigurationUuid and carries an expiration time.
    /// </summary>
    public interface IBaselineConcurrencyStatusProvider
    {
        /// <summary>
        /// Saves Baseline Concurrency status
        /// </summary>
        /// <returns> true if the operation is success, false otherwise</returns>
        Task<bool> SaveBaselineConcurrencyStatusAsync(BaselineConcurrencyStatusModel baselineConcurrencyStatus);

        /// <summary>
        /// Save all the baseline concurrency status models
        /// </summary>
        Task<bool> SaveBaselineConcurrencyStatusAsync(IList<BaselineConcurrencyStatusModel> models);

        /// <summary>
        /// Get all the  baseline concurrency statuses
        /// </summary>
        Task<IList<BaselineConcurrencyStatusModel>> GetBaselineConcurrencyStatusesAsync();
    }
}
