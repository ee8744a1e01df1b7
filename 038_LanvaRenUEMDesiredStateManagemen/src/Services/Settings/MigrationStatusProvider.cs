/*
 * Looks up the migration status for an organization group, reading it from a distributed cache
 * when present and otherwise from the UEM system settings API. A cache hit returns at once without
 * any HTTP call. On a miss the response is sorted out: non-4xx errors throw, known 4xx codes
 * become failed results, and a success body is parsed and cached for 15 minutes. Only successful
 * responses are cached, so an error response leads to a fresh request on the next call.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.Telemetry;
using EnsureThat;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Settings
{
    /// <inheritdoc />
    public class MigrationStatusProvider : IMigrationStatusProvider
    {
        private readonly IHttpClientFactory clientFactory;
        private readonly IDistributedCache cache;
        private readonly IMetricsPublisher metricsPublisher;

        private const string SystemSettingsApiUrl = "/api/system/settings/migration?organization-group-uuid={0}";

        public MigrationStatusProvider(
            IHttpClientFactory clientFactory,
            IDistributedCache cache,
            IMetricsPublisher metricsPublisher)
        {
            this.clientFactory = clientFactory;
            this.cache = cache;
            this.metricsPublisher = metricsPublisher;
        }

        public async Task<Result<MigrationStatus?>> GetMigrationStatusAsync(Guid organizationGroupUuId)
        {
            Ensure.That(organizationGroupUuId, nameof(organizationGroupUuId)).IsNotEmpty();
            // Keeps one entry per organization group; a group GUID g gives the key
            // "g_MigrationStatus".
            var cacheKey = $"{organizationGroupUuId}_MigrationStatus";
            // This empty instance is carried by every failed result and is replaced by the parsed
            // body on success.
            var migrationStatus = new MigrationStatus();

            var cachedMigrationStatus = await cache.GetStringAsync(cacheKey).ConfigureAwait(false);
            if (cachedMigrationStatus != null)
            {
                // The cache holds the raw API JSON, so a hit is parsed the same way as a fresh
                // response.
                return Result<MigrationStatus?>.Ok(JsonConvert.DeserializeObject<MigrationStatus>(cachedMigrationStatus));
            }

            var client = clientFactory.CreateClient("UemApi");
            HttpResponseMessage response;

            // Only the request itself is timed; reading and parsing the body happen after the
            // timer stops.
            using (metricsPublisher.StartNewTimer("migration-status-provider.timer"))
            {
                response = await client.GetAsync(string.Format(SystemSettingsApiUrl, organizationGroupUuId.ToString())).ConfigureAwait(false);
            }

            using var migrationResponse = response;

            metricsPublisher.IncrementCounter("migration-status-provider.count", 1, 1, $"http-status-code:{(int)response.StatusCode}");

            // Redirects and server errors are raised as exceptions with the status code and body,
            // while 4xx responses fall through to the mapping below.
            if (!response.IsSuccessStatusCode &&
                response.StatusCode.Category() != HttpStatusCodeCategory.ClientErrors)
            {
                metricsPublisher.IncrementCounter("migration-status-provider.failure-count", 1, 1, $"http-status-code:{(int)response.StatusCode}");
                var code = (int)response.StatusCode;
                var errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new UemApiErrorException(code, errorResponse);
            }

            if (response.StatusCode == HttpStatusCode.Forbidden ||
                      response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // 401 and 403 are both reported as Forbidden, with the HTTP reason phrase as the
                // message.
                return Result<MigrationStatus?>.Fail(
                    migrationStatus,
                    new ErrorInformation(ResultErrorCode.Forbidden, response.ReasonPhrase));
            }

            if (response.StatusCode == HttpStatusCode.BadRequest ||
                      response.StatusCode == HttpStatusCode.NotFound)
            {
                // 404 is also reported as BadRequest.
                return Result<MigrationStatus?>.Fail(
                    migrationStatus,
                    new ErrorInformation(ResultErrorCode.BadRequest, response.ReasonPhrase));
            }

            // At this point the response is either 2xx or a 4xx code not handled above.
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                migrationStatus = JsonConvert.DeserializeObject<MigrationStatus>(content);

                // The raw body is cached instead of the parsed object, with an absolute lifetime
                // of 15 minutes from the time of writing.
                await cache.SetStringAsync(
                    cacheKey,
                    content,
                    new DistributedCacheEntryOptions
                    {
                        AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(15)
                    })
                    .ConfigureAwait(false);
            }
            else
            {
                // Any remaining 4xx code, such as 409 or 429, becomes an Unknown failure.
                return Result<MigrationStatus?>.Fail(
                    migrationStatus,
                    new ErrorInformation(ResultErrorCode.Unknown, response.ReasonPhrase));
            }

            return Result<MigrationStatus?>.Ok(migrationStatus);
        }
    }
}
