using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Operations for ProvisionJobModel
    /// </summary>
    public interface IProvisionJobProvider
    {
        /// <summary>
        /// Save ProvisionJobModel object
        /// </summary>
        /// <param name="provisionJobModel">The object to save</param>
        /// <returns>True if save is successful</returns>
        Task<bool> SaveProvisionJobAsync(ProvisionJobModel provisionJobModel);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="provisionJobModels">Instance of <see cref="ProvisionJobModel"/></param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> SaveProvisionJobAsync(IList<ProvisionJobModel> provisionJobModels);

        /// <summary>
        /// Get ProvisionJobModel object 
        /// </summary>
        /// <param name="provisionJobId">Identifier for the provision job</param>
        /// <returns>ProvisionJobModel object or null</returns>
        Task<ProvisionJobModel> SelectProvisionJobAsync(int provisionJobId);

        /// <summary>
        /// Convenience methdo to get all <see cref="ProvisionJobModel"/>
        /// </summary>
        /// <returns>An instances of <see cref="ProvisionJobModel"/> array</returns>
        Task<ProvisionJobModel[]> SelectAllProvisionJobsAsync();
    }
}
