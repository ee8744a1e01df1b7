/*
 * Fetches the device's entitled resources from the DSM devices gateway and turns the reply into a
 * Result of ResourcesResponse. GetEntitlementsAsync builds the URL and picks an API version from
 * cached agent settings through GetApiVersionToInvoke. It then sends a GET under a retry policy,
 * with an Accept header chosen by GetRequestHeaders for that version. On 200 OK, if the server's
 * version header names a different version, that version is saved to settings and the request is
 * repeated once before the body goes to the V1, V2 or V3 handler. Each handler saves the returned
 * access token, and V2 and V3 also store workflow config bundle ids. Forbidden and NotFound bodies
 * are checked for known server error codes, and every other outcome yields a failed result with
 * ResultErrorCode.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Entity;
using AutoMapper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using DSMModelV1 = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using DSMModelV2 = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using VELVEREN.Win32.Unified.Rest;
using Core.Provider;
using Core.Business;
using Core.Model;
using Task = System.Threading.Tasks.Task;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public class EntitlementProvider : IEntitlementProvider
    {
        private const string DSMURL = "/devicesgateway/users/{0}/devices/{1}/resources";
        /// <summary>
        /// Query parameter whose value is the comma-joined list of resource types passed to
        /// GetEntitlementsAsync.
        /// </summary>
        private const string WorkflowInstalledResourceParameter = "include_wf_installed_types";
        /// <summary>
        /// Lowest cached server version for which V2 or later is requested; below it
        /// GetApiVersionToInvoke always returns V1.
        /// </summary>
        private const string SupportedServerVersionForV2 = "22.04.0.0";
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<EntitlementProvider> logger;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IMapper mapper;
        private readonly IWorfklowConfigRepositoryAsync workflowConfigDbProvider;
        /// <summary>
        /// Member names must match the stored "DSMGetResourcesApiVersion" setting and the server's
        /// version header, because both are read back with Enum.TryParse; a cached V0 is treated as
        /// unset and leads to V2.
        /// </summary>
        private enum ServerApiVersion { V0, V1, V2, V3 }

        public EntitlementProvider(IUemSecureRestClient restClient, ILogger<EntitlementProvider> logger, IAccessTokenProvider accessTokenProvider, IWorfklowConfigRepositoryAsync workflowConfigDbProvider, IAgentSettingsProvider agentSettingsProvider, IMapper mapper)
        {
            this.restClient = restClient;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
            this.agentSettingsProvider = agentSettingsProvider;
            this.mapper = mapper;
            this.workflowConfigDbProvider = workflowConfigDbProvider;
        }

        /// <summary>
        /// Returns Ok only when the final response is 200 and the chosen handler succeeds; every
        /// other path, including any exception caught below, returns Fail with an empty
        /// ResourcesResponse.
        /// </summary>
        public async Task<Result<ResourcesResponse>> GetEntitlementsAsync(DeviceSettings workflowDeviceSettings, IEnumerable<ResourceType> workflowInstalledResourceTypesToQuery = null)
        {
            string url = $"https://{workflowDeviceSettings.HostName}{string.Format(DSMURL, workflowDeviceSettings.UserUuid, workflowDeviceSettings.DeviceId)}";
            string dsmResponseContent = string.Empty;
            try
            {
                if (workflowInstalledResourceTypesToQuery != null && workflowInstalledResourceTypesToQuery.Any())
                {
                    // Example: two types A and B give
                    // "...resources?include_wf_installed_types=A,B", using each type's ToString
                    // form; a null or empty sequence leaves the URL without a query.
                    url = $"{url}?{WorkflowInstalledResourceParameter}={string.Join(",", workflowInstalledResourceTypesToQuery)}";
                }

                // The version used for the first request comes from settings; it is only replaced
                // after a 200 whose header reports a different version.
                ServerApiVersion apiVersion = await GetApiVersionToInvoke();
                logger.LogDebug("Api version to be invoked {ApiVersion}", apiVersion);

                // The callback only logs before each delay; the null-conditional chain keeps the
                // log call working when no response object is available.
                var retryPolicy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning(
                       "Getting entitlements failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result?.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                });

                var response = await retryPolicy.ExecuteAsync(() =>
                {
                    // Headers are rebuilt inside the delegate, so every retry attempt sends a
                    // fresh dictionary for the current version.
                    Dictionary<string, string> requestHeaders = GetRequestHeaders(apiVersion);
                    return restClient.GetAsync(url, null, requestHeaders);
                }).ConfigureAwait(false);

                // The body is read before the status is checked, so the error branches can log it
                // and HandleDSMErrorResponse can parse it; missing content becomes an empty
                // string.
                dsmResponseContent = response.Content is null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // When the cache was updated, the first body is discarded and the resources
                    // are fetched again with the newly cached version, at most once per call.
                    if (await TryUpdateApiVersionSupportedInCache(response, apiVersion).ConfigureAwait(false))
                    {
                        apiVersion = await GetApiVersionToInvoke();
                        response = await retryPolicy.ExecuteAsync(() =>
                        {
                            Dictionary<string, string> requestHeaders = GetRequestHeaders(apiVersion);
                            return restClient.GetAsync(url, null, requestHeaders);
                        }).ConfigureAwait(false);

                        dsmResponseContent = response.Content is null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }

                    // The handler is chosen by the version actually sent, so the body is parsed
                    // with the model that matches the Accept header; V1 is the fallback branch.
                    if (ServerApiVersion.V2.Equals(apiVersion))
                    {
                        logger.LogDebug("Handling ResourceV2 response");
                        return await HandleOkAsyncV2(dsmResponseContent).ConfigureAwait(false);
                    }
                    else if (ServerApiVersion.V3.Equals(apiVersion))
                    {
                        logger.LogDebug("Handling ResourceV3 response");
                        return await HandleOkAsyncV3(dsmResponseContent).ConfigureAwait(false);
                    }

                    logger.LogDebug("Handling ResourceV1 response");
                    return await HandleOkAsync(dsmResponseContent).ConfigureAwait(false);
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    logger.LogWarning("Entitlements response throwing forbidden:  {Url} with content {Content}", url, dsmResponseContent);
                    // Forbidden and NotFound bodies may carry a DSM error code that becomes a
                    // specific ResultErrorCode.
                    return HandleDSMErrorResponse(dsmResponseContent);
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    logger.LogWarning("Entitlements response throwing not found:  {Url} with content {Content}", url, dsmResponseContent);
                    return HandleDSMErrorResponse(dsmResponseContent);
                }

                // Any other status falls through to the shared failure return below.
                logger.LogError("Getting entitlements failed with status '{StatusCode}' and content '{Content}'.", response.StatusCode, dsmResponseContent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Entitlements fetch failed for url: {DSMURL}.", url);
            }

            return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.None));
        }

        /// <summary>
        /// Maps the version to an Accept header: V2 gives "application/json;version=2", V3 gives
        /// "application/json;version=3", and any other value gives plain "application/json".
        /// </summary>
        private static Dictionary<string, string> GetRequestHeaders(ServerApiVersion apiVersion)
        {
            if(ServerApiVersion.V2.Equals(apiVersion))
            {
                return new Dictionary<string, string>
                    {
                        { "Accept", "application/json;version=2" }
                    };
            }
            else if (ServerApiVersion.V3.Equals(apiVersion))
            {
                return new Dictionary<string, string>
                    {
                        { "Accept", "application/json;version=3" }
                    };
            }
            return new Dictionary<string, string>
                {
                    { "Accept", "application/json" }
                };
        }

        /// <summary>
        /// Yields true only if the "x-aw-resource-api-version" header exists, its first value
        /// parses as a ServerApiVersion, that value differs from the version just used, and the
        /// settings save itself reports true. Example: a request sent as V2 with header "V3" stores
        /// V3 and returns the save's result; a missing header, an unknown value or the same version
        /// returns false without saving.
        /// </summary>
        private Task<bool> TryUpdateApiVersionSupportedInCache(HttpResponseMessage response, ServerApiVersion cachedApiVersion)
        {
            if (response.Headers.TryGetValues("x-aw-resource-api-version", out IEnumerable<string> serverApiVersionSupported)
                && Enum.TryParse(serverApiVersionSupported.FirstOrDefault(), out ServerApiVersion apiVersion)
                && !cachedApiVersion.Equals(apiVersion))
            {
                logger.LogInformation("Updating api version supported in cache from {CachedApiVersion} to {ApiVersionByServer}", cachedApiVersion, apiVersion);
                return agentSettingsProvider.SetSettingAsync("DSMGetResourcesApiVersion", apiVersion);
            }

            return Task.FromResult(false);
        }

        private async Task<ServerApiVersion> GetApiVersionToInvoke()
        {
            AgentSettingModel serverVersion = await agentSettingsProvider.GetSettingsAsync("ServerVersion").ConfigureAwait(false);
            logger.LogDebug("Cached server version {CachedServerVersion}", serverVersion);

            var minServerVersionToSupportApiV2 = new Version(SupportedServerVersionForV2);

            if (new Version(serverVersion.Value) < minServerVersionToSupportApiV2)
            {
                logger.LogDebug("V2 Api not supported, fallback to V1 Api");
                return ServerApiVersion.V1;
            }

            AgentSettingModel apiVersion = await agentSettingsProvider.GetSettingsAsync("DSMGetResourcesApiVersion").ConfigureAwait(false);
            logger.LogDebug("Cached Api version {CachedApiVersion}", apiVersion);
            if (apiVersion is not null && Enum.TryParse(apiVersion.Value, out ServerApiVersion cachedApiVersion) && !ServerApiVersion.V0.Equals(cachedApiVersion))
            {
                logger.LogDebug("{ApiVersion} to be called.", cachedApiVersion);
                return cachedApiVersion;
            }

            logger.LogDebug("Enum parsing failed, {ApiVersion} to be called.", ServerApiVersion.V2);
            return ServerApiVersion.V2;
        }

        /// <summary>
        /// Handles the V1 body: it deserializes, maps to ResourcesResponse, then saves the token.
        /// Mapping happens before the token is cleared, whereas the V2 and V3 handlers map after
        /// clearing it.
        /// </summary>
        private async Task<Result<ResourcesResponse>> HandleOkAsync(string content)
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();
                DSMModelV1.ResourcesMetaDataResponseV1Model apiEntitlements = serializer.Deserialize<DSMModelV1.ResourcesMetaDataResponseV1Model>(content);
                ResourcesResponse entitlements = mapper.Map<ResourcesResponse>(apiEntitlements);
                // The token is persisted before it is blanked on the model that gets logged.
                await accessTokenProvider.SaveTokenAsync(apiEntitlements.Token).ConfigureAwait(false);

                //removing accesstoken from object passed for log - security
                apiEntitlements.Token = string.Empty;
                logger.LogDebug("Entitled resources from DSM is: {@Entitlements}.", apiEntitlements);

                return Result.Ok(entitlements);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                logger.LogError(ex, "Error occurred while deserializing json from API");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while mapping or saving access token json");
            }

            return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.None));
        }

        /// <summary>
        /// Handles the V3 body with the V3 model. The token is saved and cleared before logging and
        /// mapping, and workflow configs are then stored; any failure in those config steps is
        /// logged and does not change the Ok result.
        /// </summary>
        private async Task<Result<ResourcesResponse>> HandleOkAsyncV3(string content)
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();
                DSMModelV2.ResourcesMetaDataResponseV3Model apiEntitlements = serializer.Deserialize<DSMModelV2.ResourcesMetaDataResponseV3Model>(content);
                await accessTokenProvider.SaveTokenAsync(apiEntitlements.Token).ConfigureAwait(false);

                //removing accesstoken from object passed for log - security
                apiEntitlements.Token = string.Empty;
                logger.LogDebug("Entitled resources from DSM is: {@Entitlements}.", apiEntitlements);
                var entitlements = mapper.Map<ResourcesResponse>(apiEntitlements);

                // Only the resource list is handed over; the WORKFLOWS entries among it supply the
                // workflow UUID to bundle ID pairs.
                await AddWorkflowConfigsIfMissingAsync(apiEntitlements.Resources).ConfigureAwait(false);

                return Result.Ok(entitlements);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                logger.LogError(ex, "Error occurred while deserializing json from API");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while mapping or saving access token json");
            }

            return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.None));
        }

        /// <summary>
        /// Handles the V2 body in the same order as the V3 handler, using the V2 model. Any
        /// deserialization, token or mapping exception turns into a Fail with ResultErrorCode.None.
        /// </summary>
        private async Task<Result<ResourcesResponse>> HandleOkAsyncV2(string content)
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();
                DSMModelV2.ResourcesMetaDataResponseV2Model apiEntitlements = serializer.Deserialize<DSMModelV2.ResourcesMetaDataResponseV2Model>(content);
                await accessTokenProvider.SaveTokenAsync(apiEntitlements.Token).ConfigureAwait(false);

                //removing accesstoken from object passed for log - security
                apiEntitlements.Token = string.Empty;
                logger.LogDebug("Entitled resources from DSM is: {@Entitlements}.", apiEntitlements);
                var entitlements = mapper.Map<ResourcesResponse>(apiEntitlements);

                await AddWorkflowConfigsIfMissingAsync(apiEntitlements.Resources).ConfigureAwait(false);

                return Result.Ok(entitlements);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                logger.LogError(ex, "Error occurred while deserializing json from API");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while mapping or saving access token json");
            }

            return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.None));
        }

        /// <summary>
        /// Catches every exception, so a bad bundle ID or a repository error never fails the
        /// entitlement fetch; in that case nothing from this batch is passed to the repository.
        /// </summary>
        private async Task AddWorkflowConfigsIfMissingAsync(List<DSMModelV2.ResourceMetadataV2Model> resources)
        {
            try
            {
                var workflowConfigs = GetWorkflowConfigs(resources);
                await workflowConfigDbProvider.SaveAllWorkflowConfigAsync(workflowConfigs).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Error occurred while extracting or saving WorkflowConfig");
            }
        }

        /// <summary>
        /// Keeps only WORKFLOWS resources with a non-empty "config_bundle_id" property, pairing
        /// each ResourceUuid with that value parsed as a Guid. Resources of other types, or with an
        /// empty ID, are skipped, and an ID that is not a valid GUID throws to the caller.
        /// </summary>
        private IList<WorkflowConfig> GetWorkflowConfigs(List<DSMModelV2.ResourceMetadataV2Model> resources)
        {
            return resources.Where(resource => (resource.ResourceType == DSMModelV2.ResourceTypeV2.WORKFLOWS) &&
                    !string.IsNullOrEmpty(resource.Properties["config_bundle_id"]))
                    .Select(resource => new WorkflowConfig { WorkflowUuid = resource.ResourceUuid, ConfigBundleId = new Guid(resource.Properties["config_bundle_id"]) }).ToList();
        }

        /// <summary>
        /// Maps a DSM error body to a result: code 2005 gives DsmFeatureIsDisabledOnServer, code
        /// 2006 gives DeviceNotAuthorized, and an empty body or any other code gives None.
        /// </summary>
        private Result<ResourcesResponse> HandleDSMErrorResponse(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.None));
            }

            // The body is read as a dynamic object so only its "code" field needs to exist; a
            // non-JSON body throws here, and GetEntitlementsAsync's catch then returns a failed
            // result with None.
            dynamic dsmResponse = Newtonsoft.Json.JsonConvert.DeserializeObject(content);
            if (dsmResponse != null && dsmResponse.code == 2005)
            {
                logger.LogError("Received - DsmFeatureFlag is disabled on server during DSM sync.");
                return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.DsmFeatureIsDisabledOnServer));
            }
            if (dsmResponse != null && dsmResponse.code == 2006)
            {
                logger.LogError("Received - User is not authorized to access or perform any actions on this device is disabled on server during DSM sync.");
                return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.DeviceNotAuthorized));
            }

            return Result.Fail(new ResourcesResponse(), new ErrorInformation(ResultErrorCode.None));
        }
    }
}
