using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Core.Model;
using Core.Provider;
using Storage.Contexts;

namespace Provider.LiteDB
{
    /// <summary>
    /// This class provides access to the LiteDB repository
    /// </summary>
    public class ProductProvisionProvider : IProductProvisionProvider
    {
        /// <summary>
        /// The underlying DB context for storage interactions
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductProvisionProvider"/> class
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/> instance</param>
        public ProductProvisionProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<List<ProductProvisionModel>> GetProductProvisionModelsAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.ProductProvisionRepository.GetAllAsync()).ToList();
            }
        }

        public async Task<bool> SaveProductProvisionPackageAsync(ProductProvisionModel profileGroupModel)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProductProvisionRepository.UpsertAsync(profileGroupModel);
            }
        }

        public async Task<bool> SaveProductProvisionPackageAsync(IList<ProductProvisionModel> profileGroupModels)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProductProvisionRepository.UpsertManyAsync(profileGroupModels) >= 0;
            }
        }
    }
}
