/*
 * Accumulates the outcome of a bulk event write. WithTotal sets the event count, the AddFailed
 * methods record client-side faults, and UpdateWith merges the server's IngestionBulkResponse.
 * IsAllSuccess holds only when TotalCount equals AcceptedCount.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using LanvaRen.UEM.EventLog.Client.Extension;
using LanvaRen.UEM.IngestionService.Client.Response;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.EventLog.Client.Response;

using EventLog = LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog;

public sealed class BulkEventResponse : Response.IResponse
{
    [JsonProperty("total_count")] public int TotalCount { get; set; }

    [JsonProperty("accepted_count")] public int AcceptedCount { get; set; }

    [JsonProperty("failed_count")] public int FailedCount { get; set; }

    [JsonProperty("faults")] public List<(string Identifier, EventErrorCodes ErrorCode, ExceptionDispatchInfo ExceptionDispatchInfo)> Faults { get; set; } = new List<(string Identifier, EventErrorCodes ErrorCode, ExceptionDispatchInfo ExceptionDispatchInfo)>();

    public bool IsAllSuccess => TotalCount == AcceptedCount;

    [JsonProperty("status_code")] public HttpStatusCode HttpStatusCode { get; set; }
    
    [JsonProperty("error")] public ErrorResponse Error { get; set; }

    public BulkEventResponse AddFailed(EventLog @event, EventErrorCodes errorCode)
    {
        FailedCount++;

        // A null event gives a null identifier because of the null-conditional, and an unreadable
        // Uuid gives the string form of Guid.Empty.
        Faults.Add((@event?.GetUuidSafe().ToString(), errorCode, default));

        return this;
    }

    /// <summary>
    /// Unlike the other overloads, this one does not increment FailedCount, because UpdateWith
    /// calls it for server faults that response.FailedCount already counts.
    /// </summary>
    public BulkEventResponse AddFailed(string identifier, EventErrorCodes errorCode)
    {
        Faults.Add((identifier, errorCode, default));

        return this;
    }

    public BulkEventResponse AddFailedWithException(EventLog @event, EventErrorCodes errorCode, ExceptionDispatchInfo exceptionDispatchInfo)
    {
        FailedCount++;

        Faults.Add((@event?.GetUuidSafe().ToString(), errorCode, exceptionDispatchInfo));

        return this;
    }

    public BulkEventResponse AddFailedWithException(List<EventLog> @event, EventErrorCodes errorCode, ExceptionDispatchInfo exceptionDispatchInfo)
    {
        @event.ForEach(e => AddFailedWithException(e, errorCode, exceptionDispatchInfo));
        return this;
    }

    public BulkEventResponse WithTotal(int total)
    {
        TotalCount = total;

        return this;
    }

    public BulkEventResponse UpdateWith(IngestionBulkResponse response)
    {
        // The accepted count is overwritten while the failed count is added to local failures.
        // Example: 10 events, 2 rejected locally, and the server accepts 7 and reports 1 fault,
        // giving AcceptedCount 7, FailedCount 3, three Faults and IsAllSuccess false.
        AcceptedCount = response.AcceptedCount;
        FailedCount = FailedCount + response.FailedCount;
        if (response.Error != null)
        {
            // The server error is copied into a new ErrorResponse; when the server sends none, any
            // existing Error stays.
            Error = new ErrorResponse();
            Error.Errors = response.Error.Errors;
            Error.ErrorCode = response.Error.ErrorCode;
            Error.Message = response.Error.Message;
        }

        if (response.Faults?.Length > 0)
        {
            response.Faults.ToList().ForEach(e => AddFailed(e?.Identifier, EventErrorCodes.RejectedAtServer));
        }

        HttpStatusCode = response.HttpStatusCode;

        return this;
    }
}
