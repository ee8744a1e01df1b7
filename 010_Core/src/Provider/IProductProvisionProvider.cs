using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider for ProductProvisionModel
    /// </summary>
    public interface IProductProvisionProvider
    {
        /// <summary>
        /// Gets the List of ProductProvisionModel
        /// </summary>
        /// <returns>List of ProductProvisionModel</returns>
        Task<List<ProductProvisionModel>> GetProductProvisionModelsAsync();

        /// <summary>
        /// Save product provision Details
        /// </summary>
        /// <param name="profileGroupModel">Instance of <see cref="ProductProvisionModel"/></param>
        /// <returns>Returns the result of the save operation</returns>
        Task<bool> SaveProductProvisionPackageAsync(ProductProvisionModel profileGroupModel);

        /// <summary>
        /// Save all ProductProvision Details
        /// </summary>
        /// <param name="profileGroupModels">Instance of <see cref="ProductProvisionModel"/></param>
        /// <returns>Returns the result of the save operation</returns>
        Task<bool> SaveProductProvisionPackageAsync(IList<ProductProvisionModel> profileGroupModels);
    }
}
