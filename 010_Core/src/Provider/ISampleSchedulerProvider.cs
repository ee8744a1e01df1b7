using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// scheduler operations
    /// </summary>
    public interface ISampleSchedulerProvider
    {
        /// <summary>
        /// Save schedule to cache
        /// </summary>
        /// <param name="sampleSchedulerModel"> The domain object to save</param>
        /// <returns>Returns true if the save is successful, else false</returns>
        Task<bool> SaveSampleScheduleAsync(SampleSchedulerModel sampleSchedulerModel);

        /// <summary>
        /// Convenience method to instances in one call
        /// </summary>
        /// <param name="sampleSchedulerModels">Instance of <see cref="SampleSchedulerModel"/></param>
        /// <returns>True if all the entries are saved sucessfully, else failse</returns>
        Task<bool> SaveSampleScheduleAsync(IList<SampleSchedulerModel> sampleSchedulerModels);

        /// <summary>
        /// Get a scheduler cache
        /// </summary>
        /// <param name="sampleType">schedule to query by type</param>
        /// <returns>SampleSchedulerModel</returns>
        Task<SampleSchedulerModel> GetSampleScheduleAsync(string sampleType);

        /// <summary>
        /// Get all scheduler cache
        /// </summary>
        /// <returns>SampleSchedulerModel array</returns>
        Task<SampleSchedulerModel[]> GetAllSampleScheduleAsync();
    }
}
