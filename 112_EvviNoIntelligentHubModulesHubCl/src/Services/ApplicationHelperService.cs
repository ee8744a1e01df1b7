using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.Validation;

using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    /// <summary>
    /// ApplicationHelperService
    /// </summary>
    public class ApplicationHelperService : IApplicationHelperService
    {
        /// <summary>
        /// Well-known SID of the local system account; AppsV2 records stored under it are
        /// device-wide rather than tied to one user.
        /// </summary>
        public const string SecurityLocalSystemRid = "S-1-5-18";
        /// <summary>
        /// Gets the hub client communication Operations.
        /// </summary>
        /// <value>
        /// The hub client communication Operations.
        /// </value>
        private IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        private ILogger<ApplicationHelperService> logger { get; }


        private IAppSettings appSettings { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationHelperService"/> class.
        /// </summary>
        /// <param name="hubClientPlatformCommunicationOperations">The hub platform communication operation.</param>
        /// <param name="logger">The logger.</param>
        public ApplicationHelperService(IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations, ILogger<ApplicationHelperService> logger
            , IAppSettings appSettings)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubClientPlatformCommunicationOperations, nameof(hubClientPlatformCommunicationOperations));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            this.hubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;
            this.logger = logger;
            this.appSettings = appSettings;
        }

        /// <summary>
        /// Gets application
        /// </summary>
        /// /// <param name="productCode">
        /// The productCode.
        /// </param>
        public async Task<ApplicationData> GetUserOrSystemApplicationAsync(string productCode)
        {
            // The per-user/system AppsV2 cache is tried first; the older Apps cache is read only
            // when AppsV2 has no record for this product code.
            var appDataV2 = await GetApplicationDataV2ByProductCodeAsync(productCode).ConfigureAwait(false);
            if (appDataV2 != null)
            {
                return appDataV2;
            }

            return await GetApplicationDataV1ByProductCodeAsync(productCode).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets all application
        /// </summary>
        /// 
        public async Task<IEnumerable<ApplicationData>> GetAllAppsAsync()
        {
            // Both caches are always read, even when the first one returns data, because the merge
            // below needs both lists.
            var appDataV2 = await GetAllApplicationDataAsync("AppsV2").ConfigureAwait(false);
            var appDataV1 = await GetAllApplicationDataAsync("Apps").ConfigureAwait(false);
            if (appDataV2 == null || appDataV2.Count == 0)
            {
                // When V2 is null or empty, this returns V1 as is, which may itself be null.
                return appDataV1;
            }

            if (appDataV1 == null || appDataV1.Count == 0)
            {
                return appDataV2;
            }

            // Only AppsV2 records for the current user or for the local system account are kept,
            // so another user's record never replaces a V1 entry.
            var filteredAppDataV2 = appDataV2.Where(c => string.Equals(appSettings.UserSid, c.UserId, System.StringComparison.OrdinalIgnoreCase) || c.UserId == SecurityLocalSystemRid).ToList();


            if (filteredAppDataV2.Count == 0)
            {
                return appDataV1;
            }

            // Need to cover the scenario where you have an app installed at the device level, and then you sign in and the same app
            // exists for your user id.  We need to give priority to the user (since the user app can block the device) and since user is always the
            // current installation status
            return appDataV1.Select(item => filteredAppDataV2.Find(c => c.ProductCode == item.ProductCode && string.Equals(appSettings.UserSid, c.UserId, System.StringComparison.OrdinalIgnoreCase))
                ?? filteredAppDataV2.Find(c => c.ProductCode == item.ProductCode) ?? item).ToList();
        }

        /// <summary>
        /// Gets application
        /// </summary>
        /// /// <param name="productCode">
        /// The productCode.
        /// </param>
        private async Task<ApplicationData> GetApplicationDataV1ByProductCodeAsync(string productCode)
        {
            return await hubClientPlatformCommunicationOperations.GetDataAsync<ApplicationData>("Apps", productCode).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Returns null when the cache yields nothing. The full list is serialized into the log
        /// each time, so large caches make for large log lines.
        /// </summary>
        private async Task<List<ApplicationData>> GetAllApplicationDataAsync(string cachename)
        {
            var applicationsApps = await hubClientPlatformCommunicationOperations.GetDataAsync<List<ApplicationData>>(cachename, null).ConfigureAwait(continueOnCapturedContext: false);
            if (applicationsApps != null)
            {
                logger.LogInformation("App data from {Cachename}, {Context}", cachename, JsonConvert.SerializeObject(applicationsApps));

                return applicationsApps;
            }

            return null;
        }

        private async Task<ApplicationData> GetApplicationDataV2ByProductCodeAsync(string productCode)
        {
            var userSid = appSettings.UserSid;
            // With no signed-in user SID, the user-level lookup is skipped and only the
            // system-level record is tried.
            if (!string.IsNullOrEmpty(userSid))
            {
                // AppsV2 keys take the form "<productCode>_<sid>", for example "ABC_S-1-5-18" for
                // the system record.
                var context = productCode + '_' + userSid;
                var applicationsV2 = await hubClientPlatformCommunicationOperations.GetDataAsync<ApplicationData>("AppsV2", context).ConfigureAwait(false);
                if (applicationsV2 != null)
                {
                    logger.LogInformation("User level app data, {Context}",  JsonConvert.SerializeObject(applicationsV2));

                    return applicationsV2;
                }
            }

            var context1 = productCode + '_' + SecurityLocalSystemRid;
            var applicationsV21 = await hubClientPlatformCommunicationOperations.GetDataAsync<ApplicationData>("AppsV2", context1).ConfigureAwait(false);
            if (applicationsV21 != null)
            {
                logger.LogInformation("System level app data, {Context}",  JsonConvert.SerializeObject(applicationsV21));

                return applicationsV21;
            }

            return null;
        }

    }
}
