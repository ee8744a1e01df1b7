/*
 * Business-layer contract for product provision packages: list all of them or save one.
 */
using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IProductProvisionBusiness
    {
        Task<List<ProductProvisionModel>> GetAllPackagesAsync();
        Task SaveProductProvisionPackageAsync(ProductProvisionModel productProvisionModel);
    }
}
