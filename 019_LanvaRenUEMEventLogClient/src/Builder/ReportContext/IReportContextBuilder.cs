/*
 * Staged interfaces for building a reports context: correlation id, then tenant, then query, after
 * which only Build can be called.
 */
using LanvaRen.UEM.EventLog.Client.Request;
using LanvaRen.UEM.EventLog.Client.Request.PointInTime;

namespace LanvaRen.UEM.EventLog.Client.Builder.ReportContext
{
    public interface ICorrelationIdBuilder
    {
        ITenantBuilder WithCorrelationId(string correlationId);
    }

    public interface ITenantBuilder
    {
        IQueryBuilder WithTenant(System.Guid tenantId);
    }

    public interface IQueryBuilder
    {
        IBuild<ReportsContext> WithQuery(EventLogQuery query);
    }
}
