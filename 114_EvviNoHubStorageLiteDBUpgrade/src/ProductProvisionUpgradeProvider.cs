using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles product provision upgrade provider.
    /// </summary>
    public class ProductProvisionUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly ProductProvisionProvider sqlLiteProductProvisionProvider;
        private readonly IProductProvisionProvider productProvisionProvider;
        private readonly ILogger<ProductProvisionUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductProvisionUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteProductProvisionProvider">The SQL lite product provision provider.</param>
        /// <param name="productProvisionProvider">The product provision provider.</param>
        /// <param name="logger">The logger.</param>
        public ProductProvisionUpgradeProvider(ProductProvisionProvider sqlLiteProductProvisionProvider, IProductProvisionProvider productProvisionProvider, ILogger<ProductProvisionUpgradeProvider> logger)
        {
            this.sqlLiteProductProvisionProvider = sqlLiteProductProvisionProvider;
            this.productProvisionProvider = productProvisionProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var productProvisionModels = sqlLiteProductProvisionProvider.GetProductProvisionModels();
            if (productProvisionModels != null && productProvisionModels.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for ProductProvision : {count}", productProvisionModels.Count);
                await productProvisionProvider.SaveProductProvisionPackageAsync(productProvisionModels);
            }
            else
            {
                logger.LogDebug("No entries found for ProductProvision");
            }
        }
    }
}
