/*
 * Asks the device gateway for an application's metadata and turns a successful answer into a
 * content manifest string. FetchAppMetaDataFromServerAsync builds the URL from the device UUID and
 * a user UUID, and builds a request body for one application identifier. It then posts the request
 * under a retry policy and returns a (success, status, manifest) tuple. Every failure path,
 * exceptions included, returns success false with a null manifest, so callers only need to inspect
 * the tuple. IsCMEncryptionEnabled reads a feature flag on its own and plays no part in the fetch.
 */
using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using VELVEREN.Win32.Agent.Entity.AppMetadata;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails
{
    public class AppMetadataFetcher : IAppMetadataFetcher
    {
        private readonly IHelper helper;
        private readonly ILogger<AppMetadataFetcher> logger;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IFeatureHelper featureHelper;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly IUemSecureRestClient uemSecureRestClient;
        private readonly IHubPayloadGenerator hubPayloadGenerator;

        public AppMetadataFetcher(
           IHelper helper, IFeatureHelper featureHelper,
           ILogger<AppMetadataFetcher> logger,
           IUnifiedHandler unifiedHandler,
           IUserMapBusiness userMapBusiness,
           IAccessTokenProvider accessTokenProvider,
           IUemSecureRestClient uemSecureRestClient,
           IHubPayloadGenerator hubPayloadGenerator)
        {
            this.helper = helper;
            this.featureHelper = featureHelper;
            this.logger = logger;
            this.unifiedHandler = unifiedHandler;
            this.userMapBusiness = userMapBusiness;
            this.accessTokenProvider = accessTokenProvider;
            this.uemSecureRestClient = uemSecureRestClient;
            this.hubPayloadGenerator = hubPayloadGenerator;
        }

        public async Task<(bool, AppStatus, string manifestContent)> FetchAppMetaDataFromServerAsync(
            string appIdType, System.Guid appId, string userSid, List<string> metadataTypes)
        {
            // These start as failure values and are returned unchanged by every early exit; only
            // an AppStatus.Success answer sets success to true.
            bool success = false;
            AppStatus appStatus = AppStatus.Null;
            try
            {
                // Both the URL and the request body are needed; if either is missing the call ends
                // before any network traffic.
                string url = await GetAppMetadataRequestUrlAsync(userSid).ConfigureAwait(false);
                if (url.IsNullOrEmpty())
                {
                    logger.LogError("Failed to get url to get new content manifest from server with appIdType: {AppIdType}, appId: {AppId}, userSid: {UserSid}.",
                        appIdType, appId.ToString(), userSid);
                    return (success, appStatus, null);
                }

                AppMetadataRequest request = await CreateAppMetadataRequestAsync(appIdType, appId, metadataTypes).ConfigureAwait(false);
                if(request == null)
                {
                    logger.LogError("Failed to create the request to get new content manifest from server with appIdType: {AppIdType}, appId: {AppId}, userSid: {UserSid}.",
                       appIdType, appId.ToString(), userSid);
                    return (success, appStatus, null);
                }
                // The retry policy wraps only the POST. Each retry logs the failed attempt's
                // status code (null when that attempt threw) and the delay before the next try.
                System.Net.Http.HttpResponseMessage httpResponse = await
                   HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((a, timespan, retryAttempt, context) =>
                   {
                       logger.LogWarning(
                           "Get app metadata call failed with '{StatusCode}' for url '{Url}'." +
                           "Delaying for {TotalSeconds}s, then making retry {RetryAttempt}.",
                           a?.Result?.StatusCode, url, timespan.TotalSeconds, retryAttempt);
                       return Task.CompletedTask;
                   }).ExecuteAsync(() => uemSecureRestClient.PostAsJsonAsync(url, request)).ConfigureAwait(false);
                if (httpResponse.IsSuccessStatusCode)
                {
                    // The body is read as a list and only its first element is used, matching the
                    // single identifier sent; an empty list falls through to the failure tuple.
                    var response = (await httpResponse.ReadAsJsonAsync<IEnumerable<AppMetadataResponse>>())
                        .FirstOrDefault();
                    if (response != null)
                    {
                        LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.ApplicationResponse applicationResponse = null;
                        // The server's status is returned even when it is not Success, so callers
                        // can report it while success stays false and the manifest is null.
                        appStatus = response.Status.Code;
                        if (appStatus == AppStatus.Success)
                        {
                            // The app part is serialised back to JSON and passed to the payload
                            // generator; only the first content manifest of its result is
                            // returned, as a string.
                            applicationResponse = hubPayloadGenerator.GeneratePayload(JsonConvert.SerializeObject(response.App));
                            success = true;
                        }

                        return (success, appStatus, applicationResponse?.ContentManifests[0].ToString());
                    }
                }
                else
                {
                    logger.LogError("Failed to fetch new content manifest from server with appIdType: {AppIdType}, appId: {AppId}, userSid: {UserSid} with http error {StatusCode}.",
                          appIdType, appId.ToString(), userSid, httpResponse.StatusCode);
                }

                return (success, appStatus, null);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while fetching new content manifest from server with appIdType: {AppIdType}, appId: {AppId}, userSid: {UserSid}.",
                    appIdType, appId.ToString(), userSid);
                return (success, appStatus, null);
            }
        }

        public bool IsCMEncryptionEnabled()
        {
            try
            {
                // Gives false when the flag is absent, and any error while reading it also gives
                // false.
                return featureHelper.GetSfdFeatureKeyValue<bool>("Feature.CMEncryption", false);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to read CM encryption flag from registry");
                return false;
            }
        }

        private async Task<string> GetAppMetadataRequestUrlAsync(string userSid)
        {
            string hmsdeviceId = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
            string url = "https://" + helper.GetServerName() +
                string.Format("/devicesgateway/devices/{0}/applications/metadata", hmsdeviceId);

            string userUuidStr;
            if (!string.IsNullOrEmpty(userSid))
            {
                userUuidStr = await userMapBusiness.GetUserUuidAsync(userSid).ConfigureAwait(false);
            }
            else
            {
                // With no SID given, the UUID of the current user's SID is looked up instead.
                string currentSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                userUuidStr = await userMapBusiness.GetUserUuidAsync(currentSid).ConfigureAwait(false);
            }
            logger.LogDebug("Current user uuid is {UserUuidStr}", userUuidStr);
            if (!string.IsNullOrEmpty(userUuidStr))
            {
                // The user UUID is appended only if it parses as a GUID and is written back in
                // standard hyphenated form. An empty value leaves the URL without a query. An
                // unparsable value also leaves it without a query and is logged.
                if (System.Guid.TryParse(userUuidStr, out System.Guid userGuuid))
                {
                    url += string.Format("?user_uuid={0}", userGuuid.ToString());
                }
                else
                {
                    logger.LogError("Got invalid user uuid {UserUuidStr}", userUuidStr);
                }
            }
            return url;
        }

        private async Task<AppMetadataRequest> CreateAppMetadataRequestAsync(string appIdType, System.Guid appId, List<string> metadataTypes)
        {
            var appIdenfier = new ApplicationIdentifier
            {
                Type = appIdType,
                Value = appId,
            };

            // The request always carries exactly one identifier, built from the given type and
            // GUID.
            var appIdenfierList = new List<ApplicationIdentifier>() { appIdenfier};
            var request = new AppMetadataRequest
            {
                ApplicationIdentifiers = appIdenfierList,
                MetadataType = metadataTypes
            };
            // An access token is considered only when the AppDeliveryAtScale feature is on and the
            // server supports the ApplicationManifest resource type.
            if (featureHelper.GetFeatureKeyValue("AppDeliveryAtScale", false)
                && featureHelper.IsResourceTypeSupportedOnServer(ResourceType.ApplicationManifest))
            {
                var tokenEntity = await accessTokenProvider.GetTokenAsync().ConfigureAwait(false);
                if (tokenEntity != null)
                {
                    var tokenLastModifiedOn = tokenEntity.LastModifiedOn;
                    tokenLastModifiedOn = tokenLastModifiedOn.ToUniversalTime();
                    // The token is attached only while its last change, converted to UTC, is at
                    // most 230 minutes old. For example, a token changed at 10:00 UTC is sent at
                    // 13:50 (10:00 + 230 min = 13:50) but not at 13:51. Otherwise the request goes
                    // without a token.
                    if (tokenLastModifiedOn.AddMinutes(230) >= System.DateTime.UtcNow)
                    {
                        request.AccessToken = tokenEntity.Token;
                    }
                }
            }
            return request;
        }
    }
}
