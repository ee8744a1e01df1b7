/*
 * Declares the publishing operation: a batch of built event log records is sent with a correlation
 * id and an access token function, and a bulk response comes back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.EventLog.Client.Response;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.EventLog.Client
{
    public interface IEventLogServiceWriteClient
    {
        Task<BulkEventResponse> PublishEventsAsync(
            IReadOnlyList<SchemaRegistry.V1.Uem.EventLog> events,
            string correlationId,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);
    }
}
