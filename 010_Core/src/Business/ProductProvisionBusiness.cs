/*
 * Reads and saves product provision packages through the injected provider, with
 * GetAllPackagesAsync turning any provider failure into a logged error and a null result.
 */
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace Core.Business
{
    public class ProductProvisionBusiness : IProductProvisionBusiness
    {
        #region private members

        private readonly IProductProvisionProvider productProvisionProvider;
        private readonly ILogger<ProductProvisionBusiness> logger;

        #endregion private members

        #region constructor

        /// <summary>
        /// Convenience constructor that builds a logger from the static Log factory and chains to
        /// the full constructor.
        /// </summary>
        public ProductProvisionBusiness(IProductProvisionProvider productProvisionProvider)
            : this(productProvisionProvider, Log.CreateLogger<ProductProvisionBusiness>())
        {
        }

        public ProductProvisionBusiness(IProductProvisionProvider productProvisionProvider, ILogger<ProductProvisionBusiness> logger)
        {
            this.productProvisionProvider = productProvisionProvider;
            this.logger = logger;
        }

        #endregion constructor

        #region implementation

        /// <summary>
        /// Gets all packages.
        /// </summary>
        /// <returns>returns</returns>
        public async Task<List<ProductProvisionModel>> GetAllPackagesAsync()
        {
            try
            {
                // Awaiting inside the try is what lets the catch see faults of the returned task;
                // ConfigureAwait(false) avoids resuming on a captured context.
                return await productProvisionProvider.GetProductProvisionModelsAsync().ConfigureAwait(false);
            }
            catch (System.Exception exp)
            {
                logger.LogError(exp, "Fetching all packages failed .");
                // Callers must be ready for null, which here means the fetch failed.
                return null;
            }
        }

        /// <param name="productProvisionModel"></param>
        /// <summary>
        /// Save ProductProvision
        /// </summary>
        /// <returns>bool</returns>
        public Task SaveProductProvisionPackageAsync(ProductProvisionModel productProvisionModel)
        {
            // Not wrapped in try/catch, so save failures reach the caller, unlike
            // GetAllPackagesAsync.
            return productProvisionProvider.SaveProductProvisionPackageAsync(productProvisionModel);
        }
    }

    #endregion implementation
}
