/*
 * Looks up the user group UUIDs of one user through the UEM system API, asking for version 2 of
 * the JSON form. The GET is timed. Any non-success status is counted, logged with its body and
 * thrown as an API error. A successful body goes to the injected deserializer as a list, which is
 * counted and returned unchanged. It implements the same provider interface as the user management
 * service variant.
 */
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.Telemetry;
using EnsureThat;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.UserGroup
{
    public class UemUserGroupProvider : IUserGroupProvider
    {
        private readonly IHttpClientFactory clientFactory;
        private readonly IMetricsPublisher metricsPublisher;
        private readonly ILogger<UemUserGroupProvider> logger;
        private readonly IJsonDeserializer jsonDeserializer;
        private const string UserGroupsApiUrl = "api/system/users/{0}/user-group-uuids";

        public UemUserGroupProvider(IHttpClientFactory clientFactory, IMetricsPublisher metricsPublisher, ILogger<UemUserGroupProvider> logger, IJsonDeserializer jsonDeserializer)
        {
            this.clientFactory = clientFactory;
            this.metricsPublisher = metricsPublisher;
            this.logger = logger;
            this.jsonDeserializer = jsonDeserializer;
        }

        public async Task<Result<System.Collections.Generic.IList<System.Guid>>> GetUserGroupsAsync(Guid userUuid)
        {
            // Guid.Empty is rejected with an argument exception before any request is made.
            Ensure.That(userUuid, nameof(userUuid)).IsNotEmpty();
            var client = clientFactory.CreateClient("UemApi");
            // Removing first leaves the versioned value as the only Accept entry; adding alone
            // would append to what the named client set. IHttpClientFactory returns a new
            // HttpClient per call, so the change stays with this client.
            client.DefaultRequestHeaders.Remove("Accept");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json;version=2");
            HttpResponseMessage response = null;
            var url = string.Format(UserGroupsApiUrl, userUuid);
            logger.LogInformation("Requesting user groups from URL: {Url}", url);
            // Only the GET is timed; reading and deserializing the body fall outside.
            using (metricsPublisher.StartNewTimer("usergroups.timer", 1.0))
            {
                response = await client.GetAsync(url).ConfigureAwait(false);
            }
            using var userGroupsResponse = response;
            // Every non-success code, 404 included, throws here; no failed result is returned.
            if (!response.IsSuccessStatusCode)
            {
                metricsPublisher.IncrementCounter("usergroups.failure-count", 1, 1.0, $"http-status-code:{(int)response.StatusCode}");
                var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                logger.LogError("Error response received for URL {Url}: {ResponseBody}", url, responseBody);
                throw new UemApiErrorException((int)response.StatusCode, responseBody);
            }
            logger.LogInformation("Received successful response from URL: {Url}", url);
            var userGroupUuids = await jsonDeserializer.DeserializeAsync<System.Collections.Generic.IList<System.Guid>>(response.Content).ConfigureAwait(false);
            // Tagged with status and group count, e.g. http-status-code:200,user-group-count:3 for
            // three groups.
            metricsPublisher.IncrementCounter("usergroups.count", 1, 1.0, $"http-status-code:{(int)response.StatusCode},user-group-count:{userGroupUuids.Count}");
            // No de-duplication: the list keeps the API's order and any repeated UUIDs.
            return Result<System.Collections.Generic.IList<System.Guid>>.Ok(userGroupUuids);
        }
    }
}
