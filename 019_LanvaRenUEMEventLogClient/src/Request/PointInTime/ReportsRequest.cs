/*
 * PitSearchRequest fixed to EventLogQuery, built by ReportsContext.GenerateRequest.
 */
using LanvaRen.UEM.EventLog.Client.Request;

namespace LanvaRen.UEM.EventLog.Client.Request.PointInTime;

public class ReportsRequest : PitSearchRequest<EventLogQuery>
{
}
