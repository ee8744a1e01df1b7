using Core.Model;
using Core.Provider;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    /// <summary>
    /// Thin pass-through to the metadata provider; it adds no validation, logging or error
    /// handling, so provider exceptions reach the caller.
    /// </summary>
    public class AppMetadataBusiness : IAppMetadataBusiness
    {
        private readonly IAppMetadataProvider appMetadataProvider;

        public AppMetadataBusiness(IAppMetadataProvider appMetadataProvider)
        {
            this.appMetadataProvider = appMetadataProvider;
        }

        /// <param name="productCode"></param>
        /// <summary>
        /// Get the application metadata for the product code
        /// </summary>
        /// <returns>AppMetadataModel</returns>
        public Task<AppMetadataModel> GetInternalAppMetaDataAsync(string productCode)
        {
            // A missing product code comes back as whatever the provider returns for no match.
            return appMetadataProvider.GetInternalAppMetaDataAsync(productCode);
        }

        /// <summary>
        /// Get the application metadata for the applicationUuid.
        /// </summary>
        /// <param name="resourceUuid">ResourceUuid.</param>
        /// <returns>AppMetadataModel.</returns>
        public Task<AppMetadataModel> GetAppMetaDataByApplicationUuidAsync(Guid resourceUuid)
        {
            return appMetadataProvider.GetAppMetaDataByApplicationUuidAsync(resourceUuid);
        }

        /// <param name="models"></param>
        /// <summary>
        /// Save the application metadata relation
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> SaveAppMetaDataAsync(List<AppMetadataModel> models)
        {
            return appMetadataProvider.SaveAppMetaDataAsync(models);
        }

        /// <param name="appMetadataModel"></param>
        /// <summary>
        /// Update Apps AppUuids if there is change of content
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> UpsertApplicationUuidAndTargetForAppsAsync(List<AppMetadataModel> appMetadataModel)
        {
            // The provider decides whether each model is inserted or updated; this layer does not
            // filter the list.
            return appMetadataProvider.UpsertApplicationUuidAndTargetForAppsAsync(appMetadataModel);
        }

        /// <summary>
        /// Update the application uuid for the product code.
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public async Task<bool> UpdateApplicationUuidForProductCodeAsync(List<AppMetadataModel> models)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            return await appMetadataProvider.UpdateApplicationUuidForProductCodeAsync(models).ConfigureAwait(false);
        }
    }
}
