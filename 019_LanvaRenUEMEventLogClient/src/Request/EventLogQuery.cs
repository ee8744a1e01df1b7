/*
 * Paged event log query that defaults to Offset 0 and Limit 50; Empty returns a fresh instance
 * each time, and ReportsContext.GenerateRequest clears Offset once it pages with a SearchAfter
 * cursor.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.EventLog.Client.Request;

public class EventLogQuery
{
    public EventLogQuery()
    {
        Offset = 0;
        Limit = 50;
    }

    public static EventLogQuery Empty => new EventLogQuery();
    public int? Offset { get; set; }
    public int? Limit { get; set; }
    public DateTimeOffset? StartDate { get; set; }
    public DateTimeOffset? EndDate { get; set; }
    public List<LanvaRen.UEM.EventLog.Client.Request.Filter> Filters { get; set; }
    public Dictionary<EventLogField, SortOrder> SortBy { get; set; }
}
