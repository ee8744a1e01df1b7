/*
 * Search, sort and paging options for device action events; the dates and status filter are
 * nullable and optional, aggregation defaults to ACTION_UUID, PageSize to 10000 and PageNumber to
 * 0.
 */
using System;

namespace LanvaRen.UEM.EventLog.Client.Request;

public class DeviceActionEventsSearchCriteria
{
    public Category Category { get; set; }
    public DateTimeOffset? CreatedAfter { get; set; }
    public DateTimeOffset? CreatedBefore { get; set; }
    public ActionStatusFilter? ActionLastStatus { get; set; }
    public string SearchText { get; set; }
    public SortColumn SortColumn { get; set; }
    public SortOrder SortOrder { get; set; }
    public EventContextKey AggregationKey { get; set; } = EventContextKey.ACTION_UUID;
    public int PageSize { get; set; } = 10000;
    public int PageNumber { get; set; }
}
