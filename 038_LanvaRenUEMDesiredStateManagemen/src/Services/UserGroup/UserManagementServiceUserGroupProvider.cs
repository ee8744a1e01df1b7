/*
 * Looks up the user group UUIDs of one user through the user management service, implementing the
 * same provider interface as the UEM-based lookup. The GET is timed. A non-success status is
 * counted, logged and thrown as a service-specific error. A success body is parsed as a wrapper
 * object whose UUID list is logged, counted and returned, with a missing list becoming an empty
 * one.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.UserManagment;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.Telemetry;
using EnsureThat;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.UserGroup
{
    public class UserManagementServiceUserGroupProvider : IUserGroupProvider  
    {
        private readonly IHttpClientFactory clientFactory;
        private readonly IMetricsPublisher metricsPublisher;
        private readonly ILogger<UserManagementServiceUserGroupProvider> logger;
        private const string UmsApiUrl = "user-management/v1/users/{0}/user-group-uuids";

        public UserManagementServiceUserGroupProvider(IHttpClientFactory clientFactory, IMetricsPublisher metricsPublisher, ILogger<UserManagementServiceUserGroupProvider> logger)
        {
            this.clientFactory = clientFactory;
            this.metricsPublisher = metricsPublisher;
            this.logger = logger;
        }

        public async Task<Result<IList<Guid>>> GetUserGroupsAsync(Guid userUuid)
        {
            // Rejects Guid.Empty before building the URL or logging anything.
            Ensure.That(userUuid, nameof(userUuid)).IsNotEmpty();
            var url = string.Format(UmsApiUrl, userUuid);
            logger.LogInformation("Requesting user groups from URL: {Url}", url);
            HttpResponseMessage response = null;
            using (metricsPublisher.StartNewTimer("user-management-service-api.timer", 1.0))
            {
                // Created inside the timer, so the timing includes client creation as well as the
                // GET; the relative URL resolves against this named client's configuration, not
                // the UEM client's.
                var client = clientFactory.CreateClient("UserManagementServiceApi");
                response = await client.GetAsync(url).ConfigureAwait(false);
            }

            // Takes ownership of the response so it is disposed on every exit, including the
            // throw.
            using var userGroupsResponse = response;

            if (!response.IsSuccessStatusCode)
            {
                metricsPublisher.IncrementCounter("user-management-service-api.failure-count", 1, 1.0, $"http-status-code:{(int)response.StatusCode}");
                var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                logger.LogError("Error response received for URL {Url}: {ResponseBody}", url, responseBody);
                // A distinct exception type, so callers can tell these failures from UEM API ones.
                throw new UserManagementServiceApiErrorException((int)response.StatusCode, responseBody);
            }

            logger.LogInformation("Received successful response from URL: {Url}", url);
            // ReadFromJsonAsync uses System.Text.Json with web defaults, matching property names
            // case-insensitively.
            var userGroupResponse = await response.Content.ReadFromJsonAsync<UserGroupsResponse>().ConfigureAwait(false);
            // A JSON null body or an absent list both fall back to an empty list, so the count
            // below is 0.
            var userGroups = userGroupResponse?.UserGroupUuids ?? new List<Guid>();
            // Two groups log as "a, b"; an empty list logs an empty string.
            logger.LogInformation("User groups retrieved for user {UserUuid}: {UserGroups}", userUuid, string.Join(", ", userGroups));
            metricsPublisher.IncrementCounter("user-management-service-api.count", 1, 1.0, $"http-status-code:{(int)response.StatusCode},user-group-count:{userGroups.Count}");
            return Result<IList<Guid>>.Ok(userGroups);
        }
    }
}
