/*
 * Mutable cursor state for a point-in-time report search. It is built with CreateReportContext and
 * the fluent With methods. GenerateRequest then turns PitId, SearchAfter and Query into a
 * ReportsRequest, and UpdateWithResponse copies the next cursor and the completion and error flags
 * back from each response. Query must be set before GenerateRequest runs with a non-empty
 * SearchAfter, because it writes to Query.Offset.
 */
using LanvaRen.UEM.EventLog.Client.Request;
using LanvaRen.UEM.EventLog.Client.Response;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.EventLog.Client.Request.PointInTime;

public class ReportsContext
{
    internal int MaxRecord { get; set; } = 1000000;

    private ReportsContext()
    {
    }

    public Guid TenantUuid { get; set; }
    public EventLogQuery Query { get; set; }
    public string PitId { get; set; }
    public string CorrelationId { get; set; }
    public IReadOnlyCollection<object> SearchAfter { get; set; }

    public bool IsComplete { get; set; }

    public bool WasErrored { get; set; }

    public bool Retry { get; set; }

    public static ReportsContext CreateReportContext() => new ReportsContext();

    public ReportsContext WithCorrelationId(string correlationId)
    {
        this.CorrelationId = correlationId;
        return this;
    }

    public ReportsContext WithQuery(EventLogQuery Query)
    {
        this.Query = Query;

        return this;
    }

    public ReportsRequest GenerateRequest()
    {
        if (SearchAfter != null && SearchAfter.Count > 0)
        {
            // Setting the nullable Offset to null stops an offset from being sent alongside the
            // cursor; this changes the shared Query object itself.
            Query.Offset = default;
        }

        var request = new ReportsRequest() { PitId = PitId, Query = Query, SearchAfter = SearchAfter?.ToList() };
        return request;
    }

    public void UpdateWithResponse(EventLogReportsSearchResponse result)
    {
        if (result.IsSuccessful)
        {
            this.PitId = result.PitId;
            this.SearchAfter = result.SearchAfter;
            this.IsComplete = result.IsComplete;
            this.WasErrored = false;
            this.Retry = false;
        }
        else
        {
            // A failed response keeps the old PitId and SearchAfter, so a retry regenerates the
            // same page; only a non-retryable failure sets WasErrored.
            this.IsComplete = result.IsComplete;
            this.WasErrored = !result.Retry;
            this.Retry = result.Retry;
        }
    }

    public ReportsContext WithTenant(Guid tenantUuid)
    {
        TenantUuid = tenantUuid;
        return this;
    }
}
