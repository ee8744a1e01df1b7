/*
 * Refreshes an app's content manifest when its download URL has expired, and reports whether that
 * refresh may be used. HandleRefreshAppDetailsAsync validates the request and fetches a fresh
 * manifest from the server through the metadata fetcher. It then passes the manifest to
 * LaunchSFDToRefreshCMAsync, which writes it to a new file and runs the deploy command executor
 * with a /refreshcm argument. IsRefreshDetailsEnabledAsync combines a feature flag with a server
 * version check, and the refresh method does not call it itself.
 */
using VELVEREN.Win32.Agent.Entity.AppMetadata;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails
{
    public class AppDetailsHandler : IAppDetailsHandler
    {
        private const string IdentifierType = "PRODUCT_CODE";
        /// <summary>
        /// The only entry in the requested details list, so the content manifest is all that is
        /// asked for.
        /// </summary>
        private const string DetailsType = "CONTENTMANIFEST";
        /// <summary>
        /// Subfolder under the agent's ProgramData data folder where manifest files are written.
        /// </summary>
        private const string CMFolder = "NewContentManifests";

        private readonly IHelper helper;
        private readonly ILogger<AppDetailsHandler> logger;
        private readonly IFeatureHelper featureHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly IContentManifestHelper contentManifestHelper;
        private readonly IAppMetadataFetcher appMetadataFetcher;
        public AppDetailsHandler(IHelper helper, IFeatureHelper featureHelper, ILogger<AppDetailsHandler> logger, IFileSystemWrapper fileSystemWrapper, IDeployCommandExecutor deployCommandExecutor, IContentManifestHelper contentManifestHelper, IAppMetadataFetcher appMetadataFetcher)
        {
            this.helper = helper;
            this.featureHelper = featureHelper;
            this.logger = logger;
            this.fileSystemWrapper = fileSystemWrapper;
            this.deployCommandExecutor = deployCommandExecutor;
            this.contentManifestHelper = contentManifestHelper;
            this.appMetadataFetcher = appMetadataFetcher;
        }

        /// <summary>
        /// Returns (false, DeploymentInProgress) in three cases: an invalid request, an unparseable
        /// product code, or an exception thrown by the fetch. A failed fetch returns false together
        /// with the status the server gave. On success the status is Starting and the flag is the
        /// outcome of the SFD launch.
        /// </summary>
        public async Task<(bool result, AppStatus appStatus)> HandleRefreshAppDetailsAsync(RefreshAppDetails request)
        {
            bool result = false;
            AppStatus appStatus = AppStatus.DeploymentInProgress;
            // Only the DownloadUrlExpired reason is handled. Any other reason, or a null or empty
            // product code, is rejected before any server call.
            if (request.ProductCode.IsNullOrEmpty() || request.RefreshReason != RefreshAppDetailsReason.DownloadUrlExpired)
            {
                logger.LogError("The request to refresh app details is invalid. App product code: {ProductCode}, type: {Type}", request.ProductCode, request.RefreshReason);
                return (result, appStatus);
            }

            try
            {
                if (!Guid.TryParse(request.ProductCode, out Guid appProductCode))
                {
                    logger.LogError("Failed to parse app product code: {ProductCode}", request.ProductCode);
                    return (result, appStatus);
                }

                // A null or whitespace user id is sent as an empty string rather than null.
                string userId = string.Empty;
                if (!string.IsNullOrWhiteSpace(request.UserId))
                {
                    logger.LogDebug("Received user sid is {UserId}", request.UserId);
                    userId = request.UserId;
                }

                var appDetailsType = new List<string> { DetailsType };
                string contentManifest = string.Empty;

                (result, appStatus, contentManifest) = await appMetadataFetcher.FetchAppMetaDataFromServerAsync(IdentifierType, appProductCode, userId, appDetailsType).ConfigureAwait(false);
                // The fetch must succeed, the status must be Starting and the manifest must be
                // non-empty. Otherwise no file is written and no process is started.
                if (!result || appStatus != AppStatus.Starting || string.IsNullOrEmpty(contentManifest))
                {
                    logger.LogError("Failed to fetch content manifest from server, result {Result}, appStatus {AppStatus}.", result, appStatus);
                    return (false, appStatus);
                }

                // The fetcher's encryption flag decides how the manifest is written to disk.
                result = await LaunchSFDToRefreshCMAsync(request.ProductCode, contentManifest, appMetadataFetcher.IsCMEncryptionEnabled()).ConfigureAwait(false);
                logger.LogDebug("Result to launch SFD and refresh content manifest is: {Result}", result);
                return (result, appStatus);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while refreshing details.");
                return (result, appStatus);
            }
        }

        /// <summary>
        /// Checks as agent and server are compatible or not.
        /// </summary>
        /// <returns>Returns true/false for compatibility.</returns>
        public async Task<bool> IsRefreshDetailsEnabledAsync()
        {
            // The flag is read first so that the server version query is skipped when the feature
            // is off.
            bool isFeatureFlagEnabled = featureHelper.GetFeatureKeyValue("SfdRefreshContentManifest", true);

            if (!isFeatureFlagEnabled)
            {
                logger.LogInformation("Sfd refresh app details feature is disabled.");
                return false;
            }

            // The enrolled server's compatibility with this version string is returned as is.
            bool isServerCompatible = await helper.IsEnrolledConsoleServerCompatibleAsync("23.10.0.0").ConfigureAwait(false);
            logger.LogInformation("Server compability status is {isServerCompatible}.", isServerCompatible);
            return isServerCompatible;
        }

        /// <summary>
        /// Returns true only when the manifest file was written and the process exited with code 0.
        /// Any exception, such as a failed directory creation or write, is logged and yields false.
        /// </summary>
        private async Task<bool> LaunchSFDToRefreshCMAsync(string appProductCode, string contentManifest, bool isCMEncryptionEnabled)
        {
            bool result = false;
            try
            {
                string cmStoragePath = Path.Combine(Environment.ExpandEnvironmentVariables("%programdata%\\Lanvaren\\UnifiedAgent\\Data"), CMFolder);
                if (!fileSystemWrapper.IsDirectoryExists(cmStoragePath))
                {
                    fileSystemWrapper.CreateDirectory(cmStoragePath);
                }

                // Guid format "N" gives 32 hex digits without hyphens, so each call writes a fresh
                // CM_<32 hex>.xml file and concurrent refreshes do not overwrite each other.
                string filePath = Path.Combine(cmStoragePath, $"CM_{Guid.NewGuid().ToString("N")}.xml");
                await contentManifestHelper.WriteContentManifestAsync(filePath, contentManifest, isCMEncryptionEnabled).ConfigureAwait(false);
                logger.LogDebug("The content manifest for application {AppProductCode} is stored at {FilePath}", appProductCode, filePath);

                // Product code and path are each wrapped in double quotes so a path with spaces
                // stays one argument, for example /refreshcm "<guid>" "<folder>\CM_<hex>.xml".
                VELVEREN.Win32.Agent.Entity.Process.ProcessResult processStartResult = await deployCommandExecutor.ExecuteProcessAsync($"/refreshcm \"{appProductCode}\" \"{filePath}\"").ConfigureAwait(false);
                if (processStartResult.ExitCode != 0)
                {
                    logger.LogDebug("Failed to update content manifest for app {appProductCode}", appProductCode);
                    return result;
                }

                result = true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while launching SFD to refresh content manifest.");
            }

            return result;
        }
    }
}
