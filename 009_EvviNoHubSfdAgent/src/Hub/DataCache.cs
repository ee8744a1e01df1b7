/*
 * Reads entries from named hub data-cache tables through a started hub client and returns them as
 * compact JSON text. GetCacheTableDataAsync gates every read on the HubV1 notifications feature
 * flag and a connected client, then picks a branch by comparing the table name, ignoring case,
 * with Apps, AppOperations or AppExecDeferralQueryStatus. Apps reads go through
 * GetDataFromAppsCacheAsync, which prefers the AppsV2 table and falls back to Apps. A null, empty
 * or "*" entry id asks for the whole table as a string-keyed dictionary, and any other id asks for
 * one typed entry. Failures are logged and turned into null instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace EvviNo.Hub.SfdAgent.Hub
{
    public class DataCache
    {
        /// <summary>
        /// Names of hub cache tables; the ones used below are passed unchanged to
        /// IClient.GetDataAsync as the table argument and are compared with the caller's cacheName
        /// ignoring case.
        /// </summary>
        public static class Tables
        {
            public const string Apps = "Apps";
            public const string AppsV2 = "AppsV2";
            public const string TargetedSystemUpdates = "TargetedSystemUpdates";
            public const string AppOperations = "AppOperations";
            public const string AppDownload = "AppDownload";
            public const string AppExecDeferralQueryStatus = "AppExecDeferralQueryStatus";
            public const string HubConfigurations = "HubConfigurations";
            public const string ExAppStatus = "ExAppStatus";
        }

        /// <summary>
        /// Only IsHubV1NotificationsEnabled is read; when it is false the call returns before any
        /// client is started.
        /// </summary>
        private readonly FeatureFlags featureFlags;

        /// <summary>
        /// StartAsync is called on this on every GetCacheTableDataAsync call; the resulting client
        /// is not kept in a field.
        /// </summary>
        private readonly SfdHubClient sfdHubClient;

        public DataCache(FeatureFlags featureFlags, SfdHubClient sfdHubClient)
        {
            this.featureFlags = featureFlags;
            this.sfdHubClient = sfdHubClient;
        }

        /// <summary>
        /// Returns null when the flag is off, the client is not connected, the entry or table comes
        /// back null, or any step throws. Returns an empty string when cacheName matches none of
        /// the three handled tables, because result keeps its initial value. For example, cacheName
        /// "appoperations" with id "*" yields the whole AppOperations table serialized as one JSON
        /// object.
        /// </summary>
        public async Task<string> GetCacheTableDataAsync(string cacheName, string cacheEntryId)
        {
            string result = string.Empty;
            try
            {
                if (!this.featureFlags.IsHubV1NotificationsEnabled)
                {
                    Logger.TraceSource.Information($"HubWS1NotificationFeatureFlag NOT enabled");
                    return null;
                }

                IClient client = await sfdHubClient.StartAsync().SuppressContextFlow();
                // A client that did not start, or one whose connection state is anything but
                // Connected, ends the call with null before any table is read.
                if (!client.Started || client.ConnectionState != EvviNo.Hub.Sdk.ClientPlatform.Api.HostConnectionState.Connected)
                {
                    Logger.TraceSource.Error($"Client failed to start or connect");
                    return null;
                }

                if (string.Equals(cacheName, DataCache.Tables.Apps, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Try to get from AppsV2 DataCache
                    result = await this.GetDataFromAppsCacheAsync(cacheEntryId, client).ConfigureAwait(false);
                }
                else if (string.Equals(cacheName, DataCache.Tables.AppOperations, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Null, empty or "*" selects the whole-table read, but the id itself is still
                    // forwarded as given to GetDataAsync.
                    if (cacheEntryId.IsNullOrEmpty() || cacheEntryId == "*")
                    {
                        var dictionary = await client.GetDataAsync<System.Collections.Generic.Dictionary<string, DeploymentOperation>>(DataCache.Tables.AppOperations, cacheEntryId).ConfigureAwait(false);
                        // A null dictionary stays null instead of becoming the JSON text "null";
                        // Formatting.None gives single-line output.
                        result = ((dictionary != null) ? JObject.FromObject(dictionary)?.ToString(Formatting.None, Array.Empty<JsonConverter>()) : null);
                    }
                    else
                    {
                        DeploymentOperation dataAsync = await client.GetDataAsync<DeploymentOperation>(DataCache.Tables.AppOperations, cacheEntryId).ConfigureAwait(false);
                        result = ((dataAsync != null) ? JObject.FromObject(dataAsync)?.ToString(Formatting.None, Array.Empty<JsonConverter>()) : null);
                    }
                }
                else if (string.Equals(cacheName, DataCache.Tables.AppExecDeferralQueryStatus, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (cacheEntryId.IsNullOrEmpty() || cacheEntryId == "*")
                    {
                        var dictionary = await client.GetDataAsync<System.Collections.Generic.Dictionary<string, DeploymentQueryExecDeferralStatus>>(DataCache.Tables.AppExecDeferralQueryStatus, cacheEntryId).ConfigureAwait(false);
                        result = ((dictionary != null) ? JObject.FromObject(dictionary)?.ToString(Formatting.None, Array.Empty<JsonConverter>()) : null);
                    }
                    else
                    {
                        DeploymentQueryExecDeferralStatus dataAsync = await client.GetDataAsync<DeploymentQueryExecDeferralStatus>(DataCache.Tables.AppExecDeferralQueryStatus, cacheEntryId).ConfigureAwait(false);
                        result = ((dataAsync != null) ? JObject.FromObject(dataAsync)?.ToString(Formatting.None, Array.Empty<JsonConverter>()) : null);
                    }
                }

                // Logs the full serialized payload, so the line grows with the table size; for an
                // unrecognized table it logs the empty result.
                Logger.TraceSource.Information($"GetData results for '{cacheName}' entry '{cacheEntryId}': {result}");
                return result;
            }
            catch (Exception ex)
            {
                // This catch covers the flag read, StartAsync, GetDataAsync and serialization
                // alike, so callers never get an exception from this method.
                Logger.TraceSource.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Tries AppsV2 first and only queries Apps when AppsV2 returns null; a non-null but empty
        /// AppsV2 dictionary is returned as "{}" without consulting Apps. Example: id "*", AppsV2
        /// yields null and Apps yields two entries, so the result is a two-property JSON object
        /// built from Apps.
        /// </summary>
        private async Task<string> GetDataFromAppsCacheAsync(string cacheEntryId, IClient hubClient)
        {
            // Every branch below assigns result, so this initial value is never returned.
            string result = string.Empty;

            if (cacheEntryId.IsNullOrEmpty() || cacheEntryId == "*")
            {
                var dictionaryV2 = await hubClient.GetDataAsync<System.Collections.Generic.Dictionary<string, ApplicationData>>(DataCache.Tables.AppsV2, cacheEntryId).ConfigureAwait(false);
                if (dictionaryV2 != null)
                {
                    result = JObject.FromObject(dictionaryV2).ToString(Formatting.None, Array.Empty<JsonConverter>());
                }
                else
                {
                    var dictionary = await hubClient.GetDataAsync<System.Collections.Generic.Dictionary<string, ApplicationData>>(DataCache.Tables.Apps, cacheEntryId).ConfigureAwait(false);
                    result = ((dictionary != null) ? JObject.FromObject(dictionary).ToString(Formatting.None, Array.Empty<JsonConverter>()) : null);
                }
            }
            else
            {
                // Get single app data
                ApplicationData applicationDataV2 = await hubClient.GetDataAsync<ApplicationData>(DataCache.Tables.AppsV2, cacheEntryId).ConfigureAwait(false);
                if (applicationDataV2 != null)
                {
                    result = JObject.FromObject(applicationDataV2).ToString(Formatting.None, Array.Empty<JsonConverter>());
                }
                else
                {
                    ApplicationData applicationData = await hubClient.GetDataAsync<ApplicationData>(DataCache.Tables.Apps, cacheEntryId).ConfigureAwait(false);
                    result = ((applicationData != null) ? JObject.FromObject(applicationData).ToString(Formatting.None, Array.Empty<JsonConverter>()) : null);
                }
            }

            return result;
        }
    }
}
