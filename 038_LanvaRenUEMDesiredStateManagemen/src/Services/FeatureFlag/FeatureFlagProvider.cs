/*
 * Works out whether feature flags are enabled for an organization group. It reads a distributed
 * cache first and otherwise posts a bulk query to the UEM API. Every public query goes through
 * QueryFeatureFlagsStatusInternalAsync, which first resolves the PartnerAsTenant flag to choose
 * the UUID that keys both the cache and the API call. It then uses cached per-flag values only
 * when every requested flag is present, and otherwise calls FetchFeatureFlagsFromUEMApiAsync. That
 * method serializes fetches per UUID behind a keyed lock and checks the cache again under the
 * lock. Failed fetches are recorded under a separate per-UUID key, so later callers replay the
 * failure until it expires instead of calling the API again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.Logging;
using LanvaRen.UEM.Telemetry;
using AsyncKeyedLock;
using EnsureThat;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace LanvaRen.UEM.DesiredStateManagement.Services.FeatureFlag
{
    using FeatureFlag = LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag;

    public class FeatureFlagProvider: IFeatureFlagProvider
    {
        /// <summary>
        /// Relative path, so it is resolved against the base address of the "UemApi" named client
        /// created in FetchFeatureFlagsFromUEMApiCoreAsync.
        /// </summary>
        private const string BulkFeatureFlagStateApiUrl = "/api/system/featureflag/query";
        /// <summary>
        /// Locks are keyed by the UUID used for the UEM call, so concurrent fetches for the same
        /// UUID run one at a time while different UUIDs proceed in parallel.
        /// </summary>
        private readonly AsyncKeyedLocker<Guid> bulkFetchLocker;
        /// <summary>
        /// A null naming policy keeps property names as declared, reads are case-insensitive, and
        /// enum values are written and read by name; the same options serve the request body, the
        /// response and the cached failure entries.
        /// </summary>
        private readonly JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                new JsonStringEnumConverter()
            }
        };
        private readonly IHttpClientFactory clientFactory;
        private readonly IDistributedCache cache;
        private readonly IMetricsPublisher metricsPublisher;
        private readonly ILogger<FeatureFlagProvider> logger;
        private readonly IOptionsMonitor<FeatureFlagProviderConfiguration> featureFlagProviderConfig;
        /// <summary>
        /// Static and computed once, so every instance shares the same full flag list; this is the
        /// set requested on a bulk fetch unless only the requested flags are asked for.
        /// </summary>
        private static List<FeatureFlag> allFeatureFlags = FeatureFlagResolver.GetAllFeatureFlags();

        public FeatureFlagProvider(IHttpClientFactory clientFactory, 
            IDistributedCache cache,
            IMetricsPublisher metricsPublisher,
            ILogger<FeatureFlagProvider> logger,
            IOptionsMonitor<FeatureFlagProviderConfiguration> featureFlagProviderConfig)
        {
            this.clientFactory = clientFactory;
            this.cache = cache;
            this.metricsPublisher = metricsPublisher;
            this.logger = logger;
            this.featureFlagProviderConfig = featureFlagProviderConfig;
            // The pool size is read from configuration once, when the locker is built; later
            // configuration changes do not resize it.
            this.bulkFetchLocker = new AsyncKeyedLocker<Guid>(o =>
            {
                o.PoolSize = featureFlagProviderConfig.CurrentValue.BulkFetchLockerPoolSize;
            });
        }

        /// <summary>
        /// Exposes the same serializer settings to the rest of the assembly.
        /// </summary>
        internal JsonSerializerOptions JsonSerializerOptions => jsonSerializerOptions;

        /// <summary>
        /// Single-flag query without an explicit tenant; the tenant then comes from TenantContext
        /// or falls back to the organization group UUID. When the flag is missing from the answer,
        /// the result is a failure holding a status with only the name set and the query's error
        /// information.
        /// </summary>
        public async Task<Result<FeatureFlagStatus>> GetFeatureFlagStatusAsync(FeatureFlag featureFlag,
            OrganizationGroupIdentifiers ogUuids,
            CancellationToken cancellationToken)
        {
            Ensure.That(featureFlag, nameof(featureFlag)).IsNotDefault();
            Ensure.That(ogUuids.OrganizationGroupUuid, nameof(ogUuids.OrganizationGroupUuid)).IsNotEmpty();

            var result =
                await QueryFeatureFlagsStatusAsync(ogUuids, new List<FeatureFlag>() { featureFlag }, cancellationToken)
                    .ConfigureAwait(false);

            if (result.IsSuccess && result.Value != null && result.Value.ContainsKey(featureFlag))
                return Result<FeatureFlagStatus>.Ok(result.Value[featureFlag]);

            return Result<FeatureFlagStatus>.Fail(new FeatureFlagStatus()
                {
                    Name = featureFlag
                },
                result.ErrorInfo);
        }

        /// <summary>
        /// Same as the overload above, but the explicit tenant drives the PartnerAsTenant lookup
        /// and the UUID choice, and it is sent as the uem-tenant-uuid header on the API call.
        /// </summary>
        public async Task<Result<FeatureFlagStatus>> GetFeatureFlagStatusAsync(FeatureFlag featureFlag,
            OrganizationGroupIdentifiers ogUuids,
            Guid tenantUuid,
            CancellationToken cancellationToken)
        {
            Ensure.That(featureFlag, nameof(featureFlag)).IsNotDefault();
            Ensure.That(ogUuids.OrganizationGroupUuid, nameof(ogUuids.OrganizationGroupUuid)).IsNotEmpty();
            Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotEmpty();

            var result =
                await QueryFeatureFlagsStatusInternalAsync(ogUuids, new List<FeatureFlag>() { featureFlag }, tenantUuid,
                        cancellationToken)
                    .ConfigureAwait(false);

            if (result.IsSuccess && result.Value != null && result.Value.ContainsKey(featureFlag))
                return Result<FeatureFlagStatus>.Ok(result.Value[featureFlag]);

            return Result<FeatureFlagStatus>.Fail(new FeatureFlagStatus()
                {
                    Name = featureFlag
                },
                result.ErrorInfo);
        }

        /// <summary>
        /// Bulk query with no explicit tenant; the null tenant lets the internal method fall back
        /// to the ambient tenant context.
        /// </summary>
        public async Task<Result<IDictionary<FeatureFlag, FeatureFlagStatus>>> QueryFeatureFlagsStatusAsync(
            OrganizationGroupIdentifiers ogUuids,
            List<FeatureFlag> featureFlags,
            CancellationToken cancellationToken)
        {
            return await QueryFeatureFlagsStatusInternalAsync(ogUuids, featureFlags, null, cancellationToken).ConfigureAwait(false);
        }

        private async Task<Result<IDictionary<FeatureFlag, FeatureFlagStatus>>> QueryFeatureFlagsStatusInternalAsync(
            OrganizationGroupIdentifiers ogUuids,
            List<FeatureFlag> featureFlags,
            Guid? tenantUuid,
            CancellationToken cancellationToken)
        {
            // Between 1 and 100 flags may be asked for at once; a null, empty or longer list
            // throws before any cache or API access.
            Ensure.That(featureFlags, nameof(featureFlags)).IsNotNull();
            Ensure.That(featureFlags.Count, nameof(featureFlags)).IsInRange(1, 100);

            // Check FeatureFlag for PartnerAsTenant support
            var tenantUuidForPartnerAsTenant = tenantUuid ?? TenantContext.Current?.TenantUuid ?? ogUuids.OrganizationGroupUuid;
            // The PartnerAsTenant flag is looked up with the tenant, ambient tenant or
            // organization group UUID as its key, in that order of preference. Errors the API
            // fetch rethrows surface here, before the requested flags are touched.
            var partnerAsTenantResult = await this.FetchSingleFeatureFlagAsync(
                FeatureFlag.PartnerAsTenantSupportFeatureFlag,
                tenantUuidForPartnerAsTenant,
                cancellationToken,
                tenantUuid)
                .ConfigureAwait(false);

            // A failed lookup counts as partner support disabled.
            var isPartnerEnabled = partnerAsTenantResult.IsSuccess && partnerAsTenantResult.Value.IsEnabled;
            var ogUuidForUemFFCall = GetOGUuidForUEMFFCall(ogUuids, isPartnerEnabled, tenantUuid);

            // Error information is set only when a customer UUID is required but empty and
            // fallback is turned off; the caller then gets an empty failure.
            if (ogUuidForUemFFCall.errorInfo != null)
                return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(
                    new Dictionary<FeatureFlag, FeatureFlagStatus>(),
                    ogUuidForUemFFCall.errorInfo);

            var ogUuid = ogUuidForUemFFCall.uemUUID;
            // Reads each requested flag under the UUID chosen above, not necessarily the
            // organization group UUID.
            var cachedFeatureFlags = await GetCachedFeatureFlagsAsync(ogUuid, featureFlags, cancellationToken).ConfigureAwait(false);

            // All-or-nothing: for example, a request for three flags with two cached falls through
            // to the API rather than mixing cached and fetched values.
            if (!featureFlags.Except(cachedFeatureFlags.Keys).Any())
            {
                var fromCache = new Dictionary<FeatureFlag, FeatureFlagStatus>();

                foreach (var item in cachedFeatureFlags)
                    fromCache.Add(item.Key, new FeatureFlagStatus()
                    {
                        Name = item.Key,
                        IsEnabled = item.Value
                    });

                return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Ok(fromCache);
            }

            // The fetch checks the cache again under the lock, so a caller that waited behind
            // another fetch for the same UUID can still be served from cache.
            var result =
                await FetchFeatureFlagsFromUEMApiAsync(featureFlags, ogUuid, cancellationToken, tenantUuid)
                    .ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Cache-first lookup of one flag keyed by the given UUID. On a miss it passes
        /// fetchOnlyRequestFF as true, so the request body carries only this flag rather than the
        /// full list.
        /// </summary>
        private async Task<Result<FeatureFlagStatus>> FetchSingleFeatureFlagAsync(
            FeatureFlag featureFlag,
            Guid organizationGroupUuid,
            CancellationToken cancellationToken,
            Guid? tenantUuid = null)
        {
            var cached = await GetCachedFeatureFlagAsync(organizationGroupUuid, featureFlag, cancellationToken).ConfigureAwait(false);

            if (cached.isCached)
                return Result<FeatureFlagStatus>.Ok(new FeatureFlagStatus()
                {
                    Name = featureFlag,
                    IsEnabled = cached.isEnabled
                });

            var uemResult =
                await FetchFeatureFlagsFromUEMApiAsync(new List<FeatureFlag>() { featureFlag }, organizationGroupUuid,
                        cancellationToken, tenantUuid, true)
                    .ConfigureAwait(false);

            if (uemResult.IsSuccess && uemResult.Value != null && uemResult.Value.ContainsKey(featureFlag))
                return Result<FeatureFlagStatus>.Ok(uemResult.Value[featureFlag]);

            return Result<FeatureFlagStatus>.Fail(new FeatureFlagStatus()
                {
                    Name = featureFlag
                },
                uemResult.ErrorInfo);
        }

        /// <summary>
        /// For example, a UUID and flag name produce "&lt;uuid&gt;_&lt;flag name&gt;"; readers and
        /// writers must both build keys here to stay in step.
        /// </summary>
        private static string GenerateCacheKey(Guid organizationGroupUuid, string featureFlag)
        {
            return $"{organizationGroupUuid}_{featureFlag}";
        }

        /// <summary>
        /// One failure key per UUID, so a recorded failure blocks every flag for that UUID until it
        /// expires or a success removes it.
        /// </summary>
        private static string GenerateBulkFetchFailureCacheKey(Guid organizationGroupUuid)
        {
            return $"{organizationGroupUuid}_bulk_fetch_failure";
        }

        /// <summary>
        /// Replaces null statuses from the response with a status carrying only the name, so
        /// IsEnabled reads as false. The keys are copied with ToList first so the dictionary is not
        /// being enumerated while its values are reassigned.
        /// </summary>
        private static void HandleUnknownFeatureFlags(IDictionary<FeatureFlag, FeatureFlagStatus> featureFlagStatuses)
        {
            featureFlagStatuses.Keys.Where(ffName => featureFlagStatuses[ffName] == null).ToList().ForEach(ffName =>
            {
                featureFlagStatuses[ffName] = new FeatureFlagStatus() { Name = ffName };
            });
        }

        /// <summary>
        /// A bulk fetch can return far more flags than were asked for, so only requested flags are
        /// kept. A failure keeps its error information, and a null or empty value becomes an empty
        /// dictionary.
        /// </summary>
        private static Result<IDictionary<FeatureFlag, FeatureFlagStatus>> FilterBulkFetchResultForRequestedFlags(
            Result<IDictionary<FeatureFlag, FeatureFlagStatus>> fullResult,
            List<FeatureFlag> featureFlagNames)
        {
            if (!fullResult.IsSuccess)
            {
                if (fullResult.Value == null || fullResult.Value.Count == 0)
                {
                    return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(
                        fullResult.Value ?? new Dictionary<FeatureFlag, FeatureFlagStatus>(),
                        fullResult.ErrorInfo);
                }

                return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(
                    fullResult.Value.Where(kv => featureFlagNames.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value),
                    fullResult.ErrorInfo);
            }

            return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Ok(
                fullResult.Value.Where(kv => featureFlagNames.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
        }

        /// <summary>
        /// Replays a recorded failure. A UemApiError entry throws again with the stored status code
        /// and body. Any other kind becomes a failure with the stored code and reason, where a null
        /// reason becomes an empty string.
        /// </summary>
        private static Result<IDictionary<FeatureFlag, FeatureFlagStatus>> BuildResultFromBulkFetchFailureCacheEntry(
            FeatureFlagBulkFetchFailureCacheEntry entry,
            List<FeatureFlag> featureFlagNames)
        {
            if (entry.FailureKind == FeatureFlagBulkFetchFailureKind.UemApiError)
                throw new UemApiErrorException(entry.HttpStatusCode, entry.ResponseBody);

            var error = new ErrorInformation(entry.ErrorCode, entry.Reason ?? string.Empty);
            return FilterBulkFetchResultForRequestedFlags(
                Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(
                    new Dictionary<FeatureFlag, FeatureFlagStatus>(),
                    error),
                featureFlagNames);
        }

        /// <summary>
        /// A null entry means no failure is on record for the UUID, so the caller goes on to the
        /// cache and the API.
        /// </summary>
        private static bool TryGetBulkFetchFailureResult(
            FeatureFlagBulkFetchFailureCacheEntry bulkFetchFailureEntry,
            List<FeatureFlag> featureFlagNames,
            out Result<IDictionary<FeatureFlag, FeatureFlagStatus>> result)
        {
            if (bulkFetchFailureEntry is null)
            {
                result = null;
                return false;
            }

            result = BuildResultFromBulkFetchFailureCacheEntry(bulkFetchFailureEntry, featureFlagNames);
            return true;
        }

        /// <summary>
        /// Applies the same all-or-nothing rule as the fast path. Because the cached dictionary was
        /// built only from the requested names, a full hit yields exactly the requested flags.
        /// </summary>
        private static bool TryBuildResultFromSuccessCache(
            IDictionary<FeatureFlag, bool> cachedFeatureFlags,
            List<FeatureFlag> featureFlagNames,
            out Result<IDictionary<FeatureFlag, FeatureFlagStatus>> result)
        {
            if (featureFlagNames.Except(cachedFeatureFlags.Keys).Any())
            {
                result = null;
                return false;
            }

            var fromCache = new Dictionary<FeatureFlag, FeatureFlagStatus>();

            foreach (var item in cachedFeatureFlags)
                fromCache.Add(item.Key, new FeatureFlagStatus
                {
                    Name = item.Key,
                    IsEnabled = item.Value
                });

            result = Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Ok(fromCache);
            return true;
        }

        /// <summary>
        /// Under the per-UUID lock it checks the recorded failure, then the per-flag cache, and
        /// only then calls the API. Success clears the failure record, a failed result records it,
        /// and API or connectivity exceptions record it and are rethrown. The lock wait honors the
        /// cancellation token.
        /// </summary>
        private async Task<Result<IDictionary<FeatureFlag, FeatureFlagStatus>>> FetchFeatureFlagsFromUEMApiAsync(
            List<FeatureFlag> featureFlagNames,
            Guid organizationGroupUuid,
            CancellationToken cancellationToken,
            Guid? tenantUuid = null,
            bool fetchOnlyRequestFF = false)
        {
            using (await bulkFetchLocker.LockAsync(organizationGroupUuid, cancellationToken).ConfigureAwait(false))
            {
                // Checked before the success cache, so a recorded failure is replayed to every
                // caller for this UUID until it expires.
                var cachedFailureEntry = await GetBulkFetchFailureCacheEntryAsync(organizationGroupUuid, cancellationToken)
                    .ConfigureAwait(false);
                if (TryGetBulkFetchFailureResult(cachedFailureEntry, featureFlagNames, out var failureFromCache))
                    return failureFromCache;

                var cachedFeatureFlags = await GetCachedFeatureFlagsAsync(organizationGroupUuid, featureFlagNames, cancellationToken)
                    .ConfigureAwait(false);
                // Covers callers that waited on the lock while another fetch for the same UUID
                // filled the cache.
                if (TryBuildResultFromSuccessCache(cachedFeatureFlags, featureFlagNames, out var resultFromCache))
                    return resultFromCache;

                try
                {
                    var result = await FetchFeatureFlagsFromUEMApiCoreAsync(
                            organizationGroupUuid,
                            featureFlagNames,
                            cancellationToken,
                            tenantUuid,
                            fetchOnlyRequestFF)
                        .ConfigureAwait(false);

                    // A failed result, for example 403 or 400, is recorded so repeated calls
                    // within the failure expiry do not reach the API.
                    if (result.IsSuccess)
                        await ClearBulkFetchFailureCacheAsync(organizationGroupUuid, cancellationToken).ConfigureAwait(false);
                    else
                        await SetBulkFetchFailureFromErrorInformationAsync(
                                organizationGroupUuid,
                                result.ErrorInfo,
                                cancellationToken)
                            .ConfigureAwait(false);

                    // The core call may return every known flag, so the answer is cut down to the
                    // requested ones.
                    return FilterBulkFetchResultForRequestedFlags(result, featureFlagNames);
                }
                catch (UemApiErrorException exception)
                {
                    // Recorded as a UemApiError so later callers get the same exception type with
                    // the same status and body.
                    await SetBulkFetchFailureFromUemApiErrorAsync(organizationGroupUuid, exception, cancellationToken)
                        .ConfigureAwait(false);
                    throw;
                }
                catch (HttpRequestException exception)
                {
                    // Connectivity errors are recorded as a UemApiError, so callers within the
                    // expiry receive UemApiErrorException while this caller gets the original
                    // HttpRequestException.
                    await SetBulkFetchFailureFromConnectivityAsync(
                            organizationGroupUuid,
                            exception,
                            cancellationToken)
                        .ConfigureAwait(false);
                    throw;
                }
                catch (TaskCanceledException tce)
                {
                    // TaskCanceledException derives from OperationCanceledException, so it has to
                    // be caught first; neither cancellation path records a failure, so a timeout
                    // does not block later fetches.
                    logger.LogInformation(tce, "Timeout/Cancellation when fetching {FeatureFlags} for " +
                                               "organization group {OrganizationGroupUuid}",
                        featureFlagNames, organizationGroupUuid);
                    logger.LogWarning(tce, "Timeout/Cancellation when fetching {FeatureFlags} for " +
                                           "organization group {OrganizationGroupUuid}",
                        featureFlagNames, organizationGroupUuid);
                    throw;
                }
                catch (OperationCanceledException)
                {
                    logger.LogInformation("OperationCancelled when fetching {FeatureFlags} for organization group {OrganizationGroupUuid}",
                        featureFlagNames, organizationGroupUuid);
                    logger.LogWarning("OperationCancelled when fetching {FeatureFlags} for organization group {OrganizationGroupUuid}",
                        featureFlagNames, organizationGroupUuid);
                    throw;
                }
                catch (System.Exception)
                {
                    // Only exceptions not caught above reach this clause, for example a
                    // JsonException from reading the response or a cache error; they are counted
                    // but not recorded as failures.
                    metricsPublisher.IncrementCounter("feature-flag-bulk-api-provider.failure-count", 1);
                    throw;
                }
            }
        }

        /// <summary>
        /// Performs the HTTP call and caches the per-flag answers. Its result is not filtered, so
        /// the caller must narrow it to the requested flags.
        /// </summary>
        private async Task<Result<IDictionary<FeatureFlag, FeatureFlagStatus>>> FetchFeatureFlagsFromUEMApiCoreAsync(
            Guid organizationGroupUuid,
            List<FeatureFlag> featureFlagNamesForLogging,
            CancellationToken cancellationToken,
            Guid? tenantUuid = null,
            bool fetchOnlyRequestFF = false)
        {
            // By default the full flag list is requested so one call fills the cache for every
            // flag under the UUID; with fetchOnlyRequestFF the given list is both logged and
            // requested.
            var bulkFetchFlags = fetchOnlyRequestFF ? featureFlagNamesForLogging : allFeatureFlags;
            var bulkRequest = new FeatureFlagBulkQueryRequestModel()
            {
                OrganizationGroupUuid = organizationGroupUuid,
                Names = bulkFetchFlags
            };

            var json = JsonSerializer.Serialize(bulkRequest, jsonSerializerOptions);
            // The factory creates a new client for this call, so the tenant header added below
            // applies only to this request.
            var client = clientFactory.CreateClient("UemApi");
            var content = new StringContent(json, Encoding.UTF8,
                "application/json");
            
            // Inject X-Correlation-ID header for distributed tracing
            content.Headers.Add("X-Correlation-ID", LogContext.Current.CorrelationId.ToString());

            // Sent only for an explicit, non-empty tenant, in lowercase form; an ambient tenant
            // from TenantContext is not forwarded.
            if (tenantUuid.HasValue && tenantUuid.Value != Guid.Empty)
                client.DefaultRequestHeaders.Add("uem-tenant-uuid",
                    tenantUuid.Value.ToString().ToLowerInvariant());

            HttpResponseMessage response;

            // The timer covers only the POST, not reading or parsing the body.
            using (metricsPublisher.StartNewTimer("feature-flag-bulk-api-provider.timer"))
                response = await client
                    .PostAsync(BulkFeatureFlagStateApiUrl, content, cancellationToken)
                    .ConfigureAwait(false);

            // Ties the response's disposal to the end of the method, whichever return or throw is
            // taken.
            using var bulkResponse = response;

            // Counts every call tagged with its numeric status, for example
            // "http-status-code:200".
            metricsPublisher.IncrementCounter("feature-flag-bulk-api-provider.count", 1, 1,
                $"http-status-code:{(int)response.StatusCode}");

            // Read whatever the status, because it is parsed on success and logged on failure.
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var featureFlagStatuses = new Dictionary<FeatureFlag, FeatureFlagStatus>();

            if (response.IsSuccessStatusCode)
            {
                featureFlagStatuses =
                    JsonSerializer.Deserialize<Dictionary<FeatureFlag, FeatureFlagStatus>>(responseContent,
                        jsonSerializerOptions);

                HandleUnknownFeatureFlags(featureFlagStatuses);

                // A success removes any recorded failure for the UUID before the flags are cached.
                await ClearBulkFetchFailureCacheAsync(organizationGroupUuid, cancellationToken).ConfigureAwait(false);

                // Caches every returned flag, not only the requested ones, as "True" or "False",
                // which bool.TryParse reads back; the expiry is in minutes from configuration.
                foreach (var featureFlag in featureFlagStatuses)
                {
                    var cacheKey = GenerateCacheKey(organizationGroupUuid, featureFlag.Key.ToString());
                    await cache.SetStringAsync(cacheKey,
                            featureFlag.Value.IsEnabled.ToString(),
                            new DistributedCacheEntryOptions()
                            {
                                AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(
                                    featureFlagProviderConfig.CurrentValue.CacheExpiryInMinutes)
                            }, cancellationToken)
                        .ConfigureAwait(false);
                }

                // Returns the full response; FetchFeatureFlagsFromUEMApiAsync filters it to the
                // requested flags.
                return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Ok(featureFlagStatuses);
            }

            logger.LogError("Fetching {FeatureFlags} for organization group {OrganizationGroupUuid} " +
                "failed with {StatusCode}, {ReasonPhrase} and {Response}",
                featureFlagNamesForLogging, organizationGroupUuid, response.StatusCode, response.ReasonPhrase,
                responseContent);

            // Success has already returned, so this catches every status outside the ClientErrors
            // category; those are counted and thrown as UemApiErrorException with the status and
            // body.
            if (!response.IsSuccessStatusCode &&
                response.StatusCode.Category() != HttpStatusCodeCategory.ClientErrors)
            {
                metricsPublisher.IncrementCounter("feature-flag-bulk-api-provider.failure-count", 1, 1,
                    $"http-status-code:{(int)response.StatusCode}");

                throw new UemApiErrorException((int)response.StatusCode,
                    $"Feature enablement check failed due to connectivity issues: " + responseContent);
            }

            // 403 and 400 map to their own error codes; any other client error, for example 404,
            // falls to Unknown below, each with an empty dictionary.
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(featureFlagStatuses,
                    new ErrorInformation(ResultErrorCode.Forbidden, response.ReasonPhrase));
            }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(featureFlagStatuses,
                    new ErrorInformation(ResultErrorCode.BadRequest, response.ReasonPhrase));
            }

            return Result<IDictionary<FeatureFlag, FeatureFlagStatus>>.Fail(featureFlagStatuses,
                new ErrorInformation(ResultErrorCode.Unknown,
                    $"HTTP Error Code {response.StatusCode} returned for bulk query of feature flags at the " +
                    $"organization group {organizationGroupUuid}."));
        }

        /// <summary>
        /// A missing or empty entry means no recorded failure; otherwise the JSON written by
        /// SetBulkFetchFailureCacheEntryAsync is read back with the same serializer options.
        /// </summary>
        private async Task<FeatureFlagBulkFetchFailureCacheEntry> GetBulkFetchFailureCacheEntryAsync(
            Guid organizationGroupUuid,
            CancellationToken cancellationToken)
        {
            var cacheKey = GenerateBulkFetchFailureCacheKey(organizationGroupUuid);
            var cachedValue = await cache.GetStringAsync(cacheKey, cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrEmpty(cachedValue))
                return null;

            return JsonSerializer.Deserialize<FeatureFlagBulkFetchFailureCacheEntry>(cachedValue, jsonSerializerOptions);
        }

        /// <summary>
        /// Failure entries expire after a configured number of seconds, while flag values expire
        /// after a configured number of minutes.
        /// </summary>
        private async Task SetBulkFetchFailureCacheEntryAsync(
            Guid organizationGroupUuid,
            FeatureFlagBulkFetchFailureCacheEntry entry,
            CancellationToken cancellationToken)
        {
            var cacheKey = GenerateBulkFetchFailureCacheKey(organizationGroupUuid);
            var serialized = JsonSerializer.Serialize(entry, jsonSerializerOptions);
            await cache.SetStringAsync(
                    cacheKey,
                    serialized,
                    new DistributedCacheEntryOptions
                    {
                        AbsoluteExpirationRelativeToNow =
                            TimeSpan.FromSeconds(featureFlagProviderConfig.CurrentValue.BulkFetchFailureCacheExpirySeconds)
                    },
                    cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps the status code and body so BuildResultFromBulkFetchFailureCacheEntry can throw an
        /// equivalent exception later.
        /// </summary>
        private async Task SetBulkFetchFailureFromUemApiErrorAsync(
            Guid organizationGroupUuid,
            UemApiErrorException exception,
            CancellationToken cancellationToken)
        {
            await SetBulkFetchFailureCacheEntryAsync(
                    organizationGroupUuid,
                    new FeatureFlagBulkFetchFailureCacheEntry
                    {
                        FailureKind = FeatureFlagBulkFetchFailureKind.UemApiError,
                        HttpStatusCode = exception.HttpStatusCode,
                        ResponseBody = exception.ResponseBody
                    },
                    cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Records a failed result, as opposed to an exception, by its error code and reason, which
        /// are replayed as a failure rather than thrown.
        /// </summary>
        private async Task SetBulkFetchFailureFromErrorInformationAsync(
            Guid organizationGroupUuid,
            ErrorInformation errorInformation,
            CancellationToken cancellationToken)
        {
            await SetBulkFetchFailureCacheEntryAsync(
                    organizationGroupUuid,
                    new FeatureFlagBulkFetchFailureCacheEntry
                    {
                        FailureKind = FeatureFlagBulkFetchFailureKind.ResultFail,
                        ErrorCode = errorInformation.ErrorCode,
                        Reason = errorInformation.Reason
                    },
                    cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Connectivity failures have no HTTP status, so 503 is recorded together with the
        /// exception message, and later replays throw UemApiErrorException with that code.
        /// </summary>
        private async Task SetBulkFetchFailureFromConnectivityAsync(
            Guid organizationGroupUuid,
            System.Exception exception,
            CancellationToken cancellationToken)
        {
            const int serviceUnavailableStatusCode = 503;
            await SetBulkFetchFailureCacheEntryAsync(
                    organizationGroupUuid,
                    new FeatureFlagBulkFetchFailureCacheEntry
                    {
                        FailureKind = FeatureFlagBulkFetchFailureKind.UemApiError,
                        HttpStatusCode = serviceUnavailableStatusCode,
                        ResponseBody = "Feature enablement check failed due to connectivity issues: " + exception.Message
                    },
                    cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the per-UUID failure record; the success path in the core call and in
        /// FetchFeatureFlagsFromUEMApiAsync both call this.
        /// </summary>
        private Task ClearBulkFetchFailureCacheAsync(Guid organizationGroupUuid, CancellationToken cancellationToken)
        {
            return cache.RemoveAsync(GenerateBulkFetchFailureCacheKey(organizationGroupUuid), cancellationToken);
        }

        /// <summary>
        /// Reads one cache entry per flag in sequence and returns only the hits. A duplicate name
        /// in the list makes Add throw when that flag is cached.
        /// </summary>
        private async Task<IDictionary<FeatureFlag, bool>> GetCachedFeatureFlagsAsync(Guid organizationGroupUuid, IEnumerable<FeatureFlag> featureFlagNames,
            CancellationToken cancellationToken)
        {
            var cachedFeatureFlags = new Dictionary<FeatureFlag, bool>();

            foreach (var featureFlag in featureFlagNames)
            {
                var cached = await GetCachedFeatureFlagAsync(organizationGroupUuid, featureFlag, cancellationToken).ConfigureAwait(false);
                if (cached.isCached)
                    cachedFeatureFlags.Add(featureFlag, cached.isEnabled);
            }

            return cachedFeatureFlags;
        }

        /// <summary>
        /// A missing entry or any value bool.TryParse rejects counts as not cached; the false in
        /// that case is not a real flag value.
        /// </summary>
        private async Task<(bool isEnabled, bool isCached)> GetCachedFeatureFlagAsync(Guid organizationGroupUuid,
            FeatureFlag featureFlag, CancellationToken cancellationToken)
        {
            var cacheKey = GenerateCacheKey(organizationGroupUuid, featureFlag.ToString());
            var cachedValue = await cache.GetStringAsync(cacheKey, cancellationToken).ConfigureAwait(false);
            if (bool.TryParse(cachedValue, out var isEnabled))
                return (isEnabled, true);

            return (false, false);
        }

        /// <summary>
        /// Picks the UUID for cache keys and the API call. With the customer UUID option off, the
        /// organization group UUID is used. With it on and partner support disabled, the tenant
        /// (explicit, then ambient) or else the organization group UUID is used. With partner
        /// support enabled, a non-empty customer UUID is used; an empty one either falls back to
        /// the tenant or returns CustomerUuidNotFound, depending on
        /// FallbackToTenantUUIDIfCustomerUUIDIsNull.
        /// </summary>
        private (Guid uemUUID, ErrorInformation? errorInfo) GetOGUuidForUEMFFCall(OrganizationGroupIdentifiers ogUuids,
            bool isPartnerEnabled,
            Guid? tenantUuid = null)
        {
            Ensure.That(ogUuids.OrganizationGroupUuid, nameof(ogUuids.OrganizationGroupUuid)).IsNotEmpty();

            // The explicit tenant takes precedence over the ambient TenantContext.
            tenantUuid = tenantUuid ?? TenantContext.Current?.TenantUuid;

            if (featureFlagProviderConfig.CurrentValue.UseCustomerUuidForUEMFeatureFlagCalls)
            {
                if (!isPartnerEnabled)
                    return (tenantUuid ?? ogUuids.OrganizationGroupUuid, null);

                if (ogUuids.CustomerUuid != Guid.Empty)
                {
                    return (ogUuids.CustomerUuid, null);
                }

                // The doubled braces leave {organizationGroupUuid} as a logging placeholder after
                // string interpolation inserts the option name.
                logger.LogWarning(
                    $"{nameof(featureFlagProviderConfig.CurrentValue.UseCustomerUuidForUEMFeatureFlagCalls)} is enabled but CustomerUuid is empty for {{organizationGroupUuid}}. Either CustomerUUID is empty in API request or in DST repsonse.", ogUuids.OrganizationGroupUuid.ToString());

                if (!featureFlagProviderConfig.CurrentValue.FallbackToTenantUUIDIfCustomerUUIDIsNull)
                {
                    // The returned UUID is not used when error information is set, because the
                    // caller returns the failure first.
                    return (ogUuids.OrganizationGroupUuid, new ErrorInformation(ResultErrorCode.CustomerUuidNotFound,
                        $"Customer Uuid found was Null or Empty for OgUuid: {ogUuids.OrganizationGroupUuid}, TenantUuid: {tenantUuid}"));
                }

                return (tenantUuid ?? ogUuids.OrganizationGroupUuid, null);
            }

            return (ogUuids.OrganizationGroupUuid, null);
        }
    }
}
