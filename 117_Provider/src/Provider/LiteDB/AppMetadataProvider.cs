namespace Provider.LiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Model;
    using Core.Provider;
    using Storage.Common;
    using Microsoft.Extensions.Logging;

    public class AppMetadataProvider : IAppMetadataProvider
    {
        private const string ExternalApp = "EXTERNAL";
        private readonly IDbContext dbContext;
        private readonly ILogger<AppMetadataProvider> logger;

        public AppMetadataProvider(IDbContext dbContext, ILogger<AppMetadataProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        /// <summary>
        /// Tries returning the internal app data with the given product code
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public async Task<AppMetadataModel> GetInternalAppMetaDataAsync(string productCode)
        {
            if (string.IsNullOrWhiteSpace(productCode))
            {
                return null;
            }

            using var storageContext = this.dbContext.GetAsyncStorageContext();

            return (await storageContext.AppMetaDataRepository
                    .GetManyAsync(e => productCode.Equals(e.ProductCode, StringComparison.Ordinal)))
                .FirstOrDefault();
        }

        /// <summary>
        /// Return the app meta data for the given package id.
        /// If all entries are external apps the first one is returned regardless of version,
        /// otherwise the entry with the given version
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public async Task<AppMetadataModel> GetAppMetaDataAsync(string packageId, string version)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var models = await storageContext.AppMetaDataRepository
                .GetManyAsync(entity => packageId.Equals(entity.PackageId, StringComparison.OrdinalIgnoreCase));

            if (models.Any() && models.All(e => string.Equals(e.ApplicationSourceType, ExternalApp, StringComparison.OrdinalIgnoreCase)))
            {
                return models.FirstOrDefault();
            }

            return models.FirstOrDefault(entity => string.Equals(entity.Version, version, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Tries returning the app data by product code if given, otherwise by package id and version
        /// </summary>
        /// <returns></returns>
        public async Task<AppMetadataModel> GetAppMetaDataAsync(string productCode, string packageId, string version)
        {
            if (!string.IsNullOrWhiteSpace(productCode))
            {
                return await GetInternalAppMetaDataAsync(productCode).ConfigureAwait(false);
            }

            return await this.GetAppMetaDataAsync(packageId, version).ConfigureAwait(false);
        }

        /// <summary>
        /// Tries returning all the saved app metadata
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<AppMetadataModel>> GetAppMetaDataAsync()
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            return await storageContext.AppMetaDataRepository.GetAllAsync();
        }

        /// <summary>
        /// Saves list of application metadata if it doesn't exist.
        /// </summary>
        /// <param name="models">List of app metadata</param>
        /// <returns></returns>
        public async Task<bool> SaveAppMetaDataAsync(List<AppMetadataModel> models)
        {
            if (models.Count == 0)
            {
                return true;
            }

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var existingRecords = await storageContext.AppMetaDataRepository.GetAllAsync();

            var newRecords = models
                .Where(appMetadata => !existingRecords.Any(entity =>
                {
                    if (string.Equals(entity.Version, appMetadata.Version, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(entity.ProductCode))
                        {
                            // Match based on ProductCode
                            return string.Equals(entity.ProductCode, appMetadata.ProductCode, StringComparison.OrdinalIgnoreCase);
                        }

                        // Match based on PackageId
                        return string.Equals(entity.PackageId, appMetadata.PackageId, StringComparison.OrdinalIgnoreCase);
                    }

                    return false;
                }))
                .ToList();

            var result = await storageContext.AppMetaDataRepository.UpsertManyAsync(newRecords);
            return result >= 0;
        }

        /// <summary>
        /// Updates the application UUIDs for internal catalog apps (app versions only, there should only be one
        /// application per productcode+version combination).
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public async Task<bool> UpdateApplicationUuidForProductCodeAsync(List<AppMetadataModel> models)
        {
            if (models.Count == 0)
            {
                return true;
            }

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var all = await storageContext.AppMetaDataRepository.GetAllAsync();

            // Create a dictionary for quick lookup of existing records based on ProductCode
            var existingRecords = all
                .Where(entity => !string.IsNullOrEmpty(entity.ProductCode)) 
                .GroupBy(entity => (ProductCode: entity.ProductCode.ToLowerInvariant(), Version: entity.Version?.ToLowerInvariant() ?? string.Empty))
                .ToDictionary(g => g.Key, g => g.First());

            var newRecords = new List<AppMetadataModel>();

            foreach (var appMetadata in models.Where(entity => !string.IsNullOrEmpty(entity.ProductCode)))
            {
                // Check entry based on ProductCode and Version
                var version = appMetadata.Version?.ToLowerInvariant() ?? string.Empty;
                var key = (ProductCode: appMetadata.ProductCode?.ToLowerInvariant(), Version: version);

                if (existingRecords.TryGetValue(key, out var existingRecord))
                {
                    // If there's a match by ProductCode and Version but it's differing in the application UUID, update it
                    if (!string.Equals(existingRecord.ApplicationUuId, appMetadata.ApplicationUuId, StringComparison.InvariantCultureIgnoreCase) ||
                        !string.Equals(existingRecord.Name, appMetadata.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        existingRecord.ApplicationUuId = appMetadata.ApplicationUuId;
                        existingRecord.Name = appMetadata.Name;
                        newRecords.Add(existingRecord); // Add to the update list to mark dirty
                    }
                }
                else
                {
                    // No existing record found, add to the insert list
                    newRecords.Add(appMetadata);
                }
            }

            // If no new records or updated records were found, return early
            if (newRecords.Count == 0)
            {
                return true;
            }

            // Bulk insert and update for performance
            var result = await storageContext.AppMetaDataRepository.UpsertManyAsync(newRecords);
            return result >= 0;
        }

        /// <summary>
        /// Updates the application UUIDs and the target for internal catalog apps (app versions only, there should only be one
        /// application per productcode+version combination). Or Win32 win catalog app (same versions blocked while taget is verified)
        /// </summary>
        /// <param name="appMetadataModel"></param>
        /// <returns></returns>
        public async Task<bool> UpsertApplicationUuidAndTargetForAppsAsync(List<AppMetadataModel> appMetadataModel)
        {
            if (appMetadataModel.Count == 0)
            {
                return true;
            }

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var all = await storageContext.AppMetaDataRepository.GetAllAsync();

            var existingRecords = all.Where(entity => !string.IsNullOrEmpty(entity.ProductCode) || !string.IsNullOrEmpty(entity.PackageId))
                .GroupBy(entity => (
                    IdentifierCode: !string.IsNullOrEmpty(entity.ProductCode) ? entity.ProductCode.ToLowerInvariant() : entity.PackageId.ToLowerInvariant(),
                    Version: entity.Version?.ToLowerInvariant() ?? string.Empty))
                .ToDictionary(g => g.Key, g => g.First());

            var newRecords = new List<AppMetadataModel>();

            foreach (var appMetadata in appMetadataModel.Where(entity => !string.IsNullOrEmpty(entity.ProductCode) || !string.IsNullOrEmpty(entity.PackageId)))
            {
                var version = appMetadata.Version?.ToLowerInvariant() ?? string.Empty;
                var productCodeKey = (ProductCode: appMetadata.ProductCode?.ToLowerInvariant() ?? string.Empty, Version: version);
                var packageIdKey = (PackageId: appMetadata.PackageId?.ToLowerInvariant() ?? string.Empty, Version: version);

                if (existingRecords.TryGetValue(productCodeKey, out var existingRecord) ||
                    existingRecords.TryGetValue(packageIdKey, out existingRecord))
                {
                    // If there's a match by ProductCode or PackageId and Version but it's differing in the application UUID, target, or name, update it
                    if (!string.Equals(existingRecord.ApplicationUuId, appMetadata.ApplicationUuId, StringComparison.InvariantCultureIgnoreCase) ||
                        !string.Equals(existingRecord.Target, appMetadata.Target, StringComparison.InvariantCultureIgnoreCase) ||
                        !string.Equals(existingRecord.Name, appMetadata.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        existingRecord.ApplicationUuId = appMetadata.ApplicationUuId;
                        existingRecord.Target = appMetadata.Target;
                        existingRecord.Name = string.IsNullOrWhiteSpace(appMetadata.Name) ? existingRecord.Name : appMetadata.Name;
                        newRecords.Add(existingRecord); // Add to the update list to mark dirty
                    }
                }
                else
                {
                    // No existing record found, add to the insert list
                    newRecords.Add(appMetadata);
                }
            }

            // If no new records or updated records were found, return early
            if (newRecords.Count == 0)
            {
                return true;
            }

            // Bulk insert and update for performance
            var result = await storageContext.AppMetaDataRepository.UpsertManyAsync(newRecords);
            return result >= 0;
        }

        /// <summary>
        /// Get the app metadata based on a given application ID
        /// </summary>
        /// <param name="resourceUuid">The application Uuid to use. Must be a valid UUID, not empty</param>
        /// <returns>The app metadata object if found, null otherwise</returns>
        public async Task<AppMetadataModel> GetAppMetaDataByApplicationUuidAsync(Guid resourceUuid)
        {
            string resourceUuidString = resourceUuid.ToString();

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var appMetadataList = await storageContext.AppMetaDataRepository
                .GetManyAsync(entity => resourceUuidString.Equals(entity.ApplicationUuId));

            if (appMetadataList.Any() && appMetadataList.Skip(1).Any())
            {
                this.logger.LogWarning("Found more than one row in database for {resourceUuid} provided, results fetched from database is {@appMetadataList}",
                    resourceUuidString, appMetadataList);
            }

            return appMetadataList.FirstOrDefault();
        }
    }
}
