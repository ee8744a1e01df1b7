/*
 * Declares one operation that clears the cached syslog configuration for a tenant's listed
 * organization groups, given a correlation id, an access token function and a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.EventLog.Client.Response;

namespace LanvaRen.UEM.EventLog.Client
{
    public interface ISysLogCacheClient
    {
        Task<ClearSysLogConfigCacheResponse> ClearSysLogConfigurationCache(
            Guid tenantUuid,
            List<Guid> organizationGroupUuids,
            string correlationId,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);
    }
}
