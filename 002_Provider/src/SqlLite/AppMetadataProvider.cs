/*
 * Stores and looks up application metadata rows, matching them by product code, by package id and
 * version, or by application uuid. Rows whose source type is "EXTERNAL" are treated specially:
 * they can be matched by package id alone, both on lookup and when deciding whether a row already
 * exists. Each method opens its own context and holds the shared Helper.AgentDatabaseSemaphore for
 * the whole database exchange, releasing it in finally. The write methods return true immediately
 * for an empty list without touching the semaphore, and otherwise return whether any row was
 * saved.
 */
namespace Provider.SqlLite
{
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Model;
    using Helpers;
    using Helper = Provider.Helpers.Helper;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// The app metadata provider class.
    /// </summary>
    public class AppMetadataProvider
    {
        /// <summary>
        /// The helper.
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// External App.
        /// </summary>
        private const string ExternalApp = "EXTERNAL";
        /// <summary>
        /// The logger is only used by UpdateApplicationUuidForProductCodeAsync to record failures.
        /// </summary>
        public AppMetadataProvider(IHelper helper, ILogger<AppMetadataProvider> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        private readonly ILogger<AppMetadataProvider> logger;

        /// <summary>
        /// Get the app metadata.
        /// </summary>
        /// <param name="productCode">Product code.</param>
        /// <returns>The app metadata.</returns>
        public AppMetadataModel GetAppMetaData(string productCode)
        {
            Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The first row with this product code is taken, and null is returned when
                    // none has it.
                    var appMetadata = context.AppMetadatas.FirstOrDefault(entity => entity.ProductCode.Equals(productCode));

                    return appMetadata?.ToAppMetadataModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Gets the app metadata.
        /// </summary>
        /// <param name="packageId">Package id of the app.</param>
        /// <param name="version">Version of app.</param>
        /// <returns>The app metadata.</returns>
        public AppMetadataModel GetAppMetaData(string packageId, string version)
        {
            Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // This query is deferred, so the Any, All and FirstOrDefault calls below each
                    // run their own query against the table.
                    var appMetadata = context.AppMetadatas.Where(entity => entity.PackageId.Equals(packageId, StringComparison.OrdinalIgnoreCase));

                    // When the package has rows and all of them are external, the version is
                    // ignored and the first row is returned. For example, package P with external
                    // rows only returns a row even when asked for a version it lacks. Mixed or
                    // non-external rows fall through to the version match below, and a package
                    // with no rows returns null there.
                    if (appMetadata.Any() && appMetadata.All(e => e.ApplicationSourceType.Equals(ExternalApp, StringComparison.OrdinalIgnoreCase)))
                    {
                        var bundleInfo = appMetadata.FirstOrDefault();
                        return bundleInfo?.ToAppMetadataModel();
                    }

                    var metadata = appMetadata.FirstOrDefault(entity => entity.Version.Equals(version, StringComparison.OrdinalIgnoreCase));
                    return metadata?.ToAppMetadataModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Get the app metadata.
        /// </summary>
        /// <returns>List of app metadata.</returns>
        public IEnumerable<AppMetadataModel> GetAppMetaData()
        {
            Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                var data = new List<AppMetadataModel>();

                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Rows are converted while the context is still open, so the returned list
                    // stays usable after disposal.
                    foreach (var appMetadata in context.AppMetadatas)
                    {
                        data.Add(appMetadata.ToAppMetadataModel());
                    }
                }

                return data;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Save app metadata.
        /// </summary>
        /// <param name="models">App metadata.</param>
        public bool SaveAppMetaData(List<AppMetadataModel> models)
        {
            // Reading Count here means a null list throws before the semaphore is taken.
            if (models.Count == 0)
            {
                return true;
            }

            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var appMetadataTable = context.AppMetadatas;
                    foreach (var appMetadata in models)
                    {
                        // A row that has a product code matches on that code, ignoring case; a row
                        // without one matches only if it is external and has the same package id.
                        // The check covers both stored rows and Local, which holds entities added
                        // earlier in this loop but not yet saved. So two models with the same new
                        // product code insert only one row.
                        if (!appMetadataTable.Any(entity => !string.IsNullOrEmpty(entity.ProductCode) ? entity.ProductCode.Equals(appMetadata.ProductCode, StringComparison.OrdinalIgnoreCase) : (entity.ApplicationSourceType.Equals(ExternalApp, StringComparison.OrdinalIgnoreCase) && entity.PackageId.Equals(appMetadata.PackageId, StringComparison.OrdinalIgnoreCase)))
                            && !appMetadataTable.Local.Any(entity => !string.IsNullOrEmpty(entity.ProductCode) ? string.Equals(entity.ProductCode, appMetadata.ProductCode, StringComparison.OrdinalIgnoreCase) : (string.Equals(entity.ApplicationSourceType, ExternalApp, StringComparison.OrdinalIgnoreCase) && string.Equals(entity.PackageId, appMetadata.PackageId, StringComparison.OrdinalIgnoreCase))))
                        {
                            appMetadataTable.Add(appMetadata.ToAppMetaDataEntity());
                        }
                    }
                    // Returns false when every model already existed, since nothing was added.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Upserts by product code: a stored row gets only its ApplicationUuid replaced, while a
        /// model with no matching row is inserted whole; unlike the other methods, any exception is
        /// logged and reported as false.
        /// </summary>
        public async Task<bool> UpdateApplicationUuidForProductCodeAsync(List<AppMetadataModel> models)
        {
            if (models.Count == 0)
            {
                return true;
            }

            // Awaited outside the try so that the finally releases only after a successful
            // acquire.
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var appMetadata in models)
                    {
                        var appMetadataDbModel = await context.AppMetadatas
                            .FirstOrDefaultAsync(entity => entity.ProductCode.Equals(appMetadata.ProductCode))
                            .ConfigureAwait(false);

                        if (appMetadataDbModel == null)
                        {
                            context.AppMetadatas.Add(appMetadata.ToAppMetaDataEntity());
                        }
                        else
                        {
                            appMetadataDbModel.ApplicationUuid = appMetadata.ApplicationUuId;
                            // Forcing the Modified state makes the save write the row even when
                            // the uuid value is unchanged.
                            context.Entry(appMetadataDbModel).State = EntityState.Modified;
                        }
                    }

                    return await context.SaveChangesAsync().ConfigureAwait(false) > 0;
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed after logging; the finally below still releases the
                // semaphore.
                this.logger.LogError(e, "Exception occured when trying to update application uuid.");

                return false;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// The UpdateApplicationUuidAndTargetForApps.
        /// </summary>
        /// <param name="appMetadataModel">The appMetadataModel<see cref="List{AppMetadataModel}"/>.</param>
        /// <returns>The <see cref="bool" />.</returns>
        public bool UpdateApplicationUuidAndTargetForApps(List<AppMetadataModel> appMetadataModel)
        {
            if (appMetadataModel.Count == 0)
            {
                return true;
            }

            Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var appMetadata in appMetadataModel)
                    {
                        // Rows are matched by package id and version, both ignoring case; models
                        // with no matching row are skipped, and nothing is inserted.
                        var appMetadataDbModel = context.AppMetadatas
                            .FirstOrDefault(entity => entity.PackageId.Equals(appMetadata.PackageId, StringComparison.OrdinalIgnoreCase) && entity.Version.Equals(appMetadata.Version, StringComparison.OrdinalIgnoreCase));

                        if (appMetadataDbModel != null)
                        {
                            appMetadataDbModel.ApplicationUuid = appMetadata.ApplicationUuId;
                            appMetadataDbModel.Target = appMetadata.Target;
                            context.Entry(appMetadataDbModel).State = EntityState.Modified;
                        }
                    }
                    // Because matched rows are forced to Modified, this returns false only when no
                    // model matched a row.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// The GetAppMetaDataByApplicationUuid.
        /// </summary>
        /// <param name="resourceUuid">The resourceUuid<see cref="Guid"/>.</param>
        /// <returns>The <see cref="AppMetadataModel" />.</returns>
        public AppMetadataModel GetAppMetaDataByApplicationUuid(Guid resourceUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The stored text is compared with Guid.ToString(), the lowercase hyphenated
                    // form, so a uuid stored in another case or format does not match.
                    var appMetadata = context.AppMetadatas.FirstOrDefault(entity => entity.ApplicationUuid.Equals(resourceUuid.ToString()));

                    return appMetadata?.ToAppMetadataModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
