/*
 * Looks up installed-application records held in two caches reached through the communication
 * handler: the keyed "AppsV2" cache and the older "Apps" cache. A single-app lookup first tries
 * AppsV2 under a productCode_SID key, for the given user and then for the LocalSystem SID. Only
 * after that does it fall back to Apps, keyed by product code alone. The full-list lookup reads
 * both caches whole and logs every entry. It returns the Apps list, with each entry swapped for a
 * matching AppsV2 entry that belongs to this user, to the system or to no user.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper
{
    public interface IApplicationHelper
    {
        Task<ApplicationData> GetUserOrSystemApplicationAsync(string productCode, string userSid);
        Task<List<ApplicationData>> GetAllAppsAsync(string userSid);
    }
    public class ApplicationHelper : IApplicationHelper
    {
        private readonly IHandleCommunication communicationHandler;
        private readonly ILogger<ApplicationHelper> logger;

        public ApplicationHelper(IHandleCommunication communicationHandler, ILogger<ApplicationHelper> logger)
        {
            Enforce.NotNull(communicationHandler, nameof(communicationHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.communicationHandler = communicationHandler;
            this.logger = logger;
        }

        public async Task<ApplicationData> GetUserOrSystemApplicationAsync(string productCode, string userSid)
        {
            // Get app from new cache
            var applicationData = await GetApplicationDataV2ByProductCodeAsync(productCode, userSid).ConfigureAwait(false);
            // A hit in AppsV2, whether user or system, wins outright; the Apps cache is read only
            // on a miss.
            if (applicationData != null)
            {
                return applicationData;
            }

            // Fall back to old cache.
            return await GetApplicationDataV1ByProductCodeAsync(productCode).ConfigureAwait(false);
        }

        /// <summary>
        /// Get all apps from AppsV2 and Apps cache.
        /// Combine them together preferring values from AppsV2.
        /// </summary>
        /// <returns>List of applications.</returns>
        public async Task<List<ApplicationData>> GetAllAppsAsync(string userSid)
        {
            // Each read returns null rather than an empty list when a cache is empty or holds only
            // nulls, which is why both null and zero counts are checked below.
            List<ApplicationData> appDataV2 = await GetAllApplicationDataAsync("AppsV2").ConfigureAwait(false);
            List<ApplicationData> appDataV1 = await GetAllApplicationDataAsync("Apps").ConfigureAwait(false);

            // With nothing usable in AppsV2 the Apps list is returned as is, and it may be null.
            // With an empty Apps list the whole AppsV2 list is returned, without the user filter
            // below.
            if (appDataV2 == null || appDataV2.Count == 0)
            {
                return appDataV1;
            }
            if (appDataV1 == null || appDataV1.Count == 0)
            {
                return appDataV2;
            }

            // Take cache V2 info if available in cache V1.
            List<ApplicationData> filteredAppDataV2 = appDataV2
                .Where(c => c != null)
                .Where(c =>
                {
                    string appUserId = c.UserId;

                    // Keeps AppsV2 entries with no user, entries of the requesting user (SID
                    // compared case-insensitively) and entries of the LocalSystem SID S-1-5-18;
                    // other users' entries are dropped.
                    if (string.IsNullOrWhiteSpace(appUserId)) return true;
                    if (!string.IsNullOrEmpty(userSid) && userSid.Equals(appUserId, System.StringComparison.OrdinalIgnoreCase)) return true;
                    return appUserId == "S-1-5-18";
                })
                .ToList();

            if (filteredAppDataV2.Count == 0)
            {
                return appDataV1;
            }

            // The result keeps the order and length of the non-null Apps entries. Each is replaced
            // by the first filtered AppsV2 entry with the same non-null ProductCode, or kept
            // unchanged. For example, Apps [A, B] with filtered AppsV2 [B', C'] gives [A, B']; C'
            // is not added.
            return appDataV1
                .Where(item => item != null)
                .Select(item => filteredAppDataV2.Find(c => c != null && c.ProductCode != null && c.ProductCode == item.ProductCode) ?? item)
                .ToList();
        }

        private async Task<List<ApplicationData>> GetAllApplicationDataAsync(string cachename)
        {
            // Reads the whole cache with a null key. Entries are logged before nulls are removed,
            // so a null entry appears in the log with empty fields.
            List<ApplicationData> cachedata = await communicationHandler.GetDataAsync<List<ApplicationData>>(cachename, null).ConfigureAwait(false);
            if (cachedata == null || cachedata.Count == 0)
            {
                return null;
            }

            StringBuilder metadata = new StringBuilder();
            metadata.Append("App data from " + cachename + " : ");
            foreach (var app in cachedata)
            {
                metadata.Append(string.Format("[ProductCode:{0} Name:{1} UpgradeCode:{2} Version:{3} Installed:{4} UserId:{5} Stage:{6} Dependencies:[{7}]] ",
                    app?.ProductCode, app?.Name, app?.UpgradeCode, app?.Version, app?.IsInstalled, app?.UserId, app?.Stage, string.Join("|", app?.Dependencies ?? new Google.Protobuf.Collections.RepeatedField<string>())));
            }
            logger.LogInformation(metadata.ToString());
            List<ApplicationData> result = cachedata
                .Where(app => app != null)
                .ToList();
            // A list holding only nulls also comes back as null, the same as an empty cache.
            return result.Count > 0 ? result : null;
        }

        private async Task<ApplicationData> GetApplicationDataV1ByProductCodeAsync(string productCode)
        {
            return await communicationHandler.GetDataAsync<ApplicationData>("Apps", productCode).ConfigureAwait(false);
        }

        private async Task<ApplicationData> GetApplicationDataV2ByProductCodeAsync(string productCode, string userSid)
        {
            if (!string.IsNullOrEmpty(userSid))
            {
                // AppsV2 keys join product code and SID with an underscore, e.g. product code P
                // and SID S-1-5-21-x give "P_S-1-5-21-x". The user key is tried only when a SID is
                // given.
                ApplicationData appData = await communicationHandler.GetDataAsync<ApplicationData>("AppsV2", productCode + "_" + userSid).ConfigureAwait(false);
                if (appData != null)
                {
                    string metadata = string.Format("ProductCode:{0} Name:{1} UpgradeCode:{2} Version:{3} Installed:{4} UserId:{5} Stage:{6} Dependencies:[{7}]",
                    appData.ProductCode, appData.Name, appData.UpgradeCode, appData.Version, appData.IsInstalled, appData.UserId, appData.Stage, string.Join("|", appData.Dependencies ?? new Google.Protobuf.Collections.RepeatedField<string>()));
                    logger.LogInformation("User level app data, {LogData}", metadata);
                    return appData;
                }
            }

            // Reached when there is no SID or no user record; a null here sends the caller to the
            // older cache.
            ApplicationData systemAppData = await communicationHandler.GetDataAsync<ApplicationData>("AppsV2", productCode + "_S-1-5-18").ConfigureAwait(false);
            if (systemAppData != null)
            {
                string metadata = string.Format("ProductCode:{0} Name:{1} UpgradeCode:{2} Version:{3} Installed:{4} UserId:{5} Stage:{6} Dependencies:[{7}]",
                    systemAppData.ProductCode, systemAppData.Name, systemAppData.UpgradeCode, systemAppData.Version, systemAppData.IsInstalled, systemAppData.UserId, systemAppData.Stage, string.Join("|", systemAppData.Dependencies ?? new Google.Protobuf.Collections.RepeatedField<string>()));
                logger.LogInformation("System level app data, {LogData}", metadata);
                return systemAppData;
            }

            return null;
        }
    }
}
