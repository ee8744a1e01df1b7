/*
 * Date range and filters for an event count; Empty returns a new instance on each access, so
 * mutating one never affects another.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.EventLog.Client.Request;

public class EventLogCountQuery
{
    public static EventLogCountQuery Empty => new EventLogCountQuery();
    public DateTimeOffset? StartDate { get; set; }
    public DateTimeOffset? EndDate { get; set; }
    public List<LanvaRen.UEM.EventLog.Client.Request.Filter> Filters { get; set; }
}
