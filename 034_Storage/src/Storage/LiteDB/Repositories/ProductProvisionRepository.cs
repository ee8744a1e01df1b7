/*
 * Gives product provision records a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class ProductProvisionRepository : GenericRepositoryAsync<ProductProvisionModel>, IProductProvisionRepository
    {
        public ProductProvisionRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
