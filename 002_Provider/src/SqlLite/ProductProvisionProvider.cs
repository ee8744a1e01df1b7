/*
 * Reads and upserts product provisioning packages in the productProvisionPackages table, mapping
 * field by field between ProductProvisionModel and the productProvisionPackage entity. Both public
 * methods wait on the shared Helper.AgentDatabaseSemaphore, use a fresh context and release the
 * semaphore in finally. The model's Status corresponds to the entity's InstalledStatus, and its
 * Paylaod to Payload.
 */
namespace Provider.SqlLite
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Linq;

    using VELVEREN.Win32.Utilities.GenericHelper;

    using Core.Model;

    using Provider.Helpers;
    using Helper = Provider.Helpers.Helper;

    public class ProductProvisionProvider
    {        
        private readonly IHelper helper;

        public ProductProvisionProvider(IHelper helper)
        {
            this.helper = helper;
        }

        public List<ProductProvisionModel> GetProductProvisionModels()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // ToArray loads all packages while the context is open, so the mapping
                    // afterwards does not touch the database; an empty table gives an empty list.
                    var productPackages = (from pg in context.productProvisionPackages select pg).ToArray();
                    return MapEntitytoPocOs(productPackages);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool SaveProductProvisionPackage(ProductProvisionModel profileGroupModel)
        {
            // Mapping runs before the semaphore wait. A null model throws a NullReferenceException
            // here, because the mapper reads its properties without a check.
            var productProvisionPackage = MapPocOtoEntity(profileGroupModel);
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // AddOrUpdate matches on the entity key, so a row with an existing Id is
                    // overwritten in full and a new Id is inserted; returns true when any row
                    // changed.
                    context.productProvisionPackages.AddOrUpdate(productProvisionPackage);
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Produces one model per entity, in input order, with InstalledStatus copied into Status
        /// and Payload into Paylaod.
        /// </summary>
        private static List<ProductProvisionModel> MapEntitytoPocOs(IEnumerable<productProvisionPackage> provisionPackages)
        {
            var productProvisionModelList = new List<ProductProvisionModel>();

            foreach (var productPackage in provisionPackages)
            {
                var productProvisionModel =
                    new ProductProvisionModel
                    {
                        Id = productPackage.Id,
                        Name = productPackage.Name,
                        Version = productPackage.Version,
                        InstallType = productPackage.InstallType,
                        Paylaod = productPackage.Payload,
                        Status = productPackage.InstalledStatus,
                        PackageId = productPackage.PackageId,
                        Priority = productPackage.Priority,
                        FailureDescription = productPackage.FailureDescription,
                        Description = productPackage.Description
                    };

                productProvisionModelList.Add(productProvisionModel);
            }

            return productProvisionModelList;
        }

        /// <summary>
        /// Inverse of MapEntitytoPocOs. Every field is copied, so model fields left at their
        /// defaults overwrite the stored values when saved through AddOrUpdate.
        /// </summary>
        private static productProvisionPackage MapPocOtoEntity(ProductProvisionModel productProvision)
        {
            var result = new productProvisionPackage
                             {
                                 Id = productProvision.Id,
                                 Name = productProvision.Name,
                                 Version = productProvision.Version,
                                 InstalledStatus = productProvision.Status,
                                 Payload = productProvision.Paylaod,
                                 InstallType = productProvision.InstallType,
                                 PackageId = productProvision.PackageId,
                                 Priority = productProvision.Priority,
                                 FailureDescription = productProvision.FailureDescription,
                                 Description = productProvision.Description
                             };

            return result;
        }
    }
}
