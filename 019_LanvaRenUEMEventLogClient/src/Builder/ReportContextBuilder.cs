/*
 * Builds a ReportsContext through a fixed chain. Initialize creates the context through its
 * factory, since the constructor is private. The correlation id, tenant and query stages check
 * their input, pass it to the context's own With methods and return this builder typed as the next
 * stage. Build returns that same context object.
 */
using System;
using LanvaRen.UEM.EventLog.Client.Builder.ReportContext;
using LanvaRen.UEM.EventLog.Client.Request;
using LanvaRen.UEM.EventLog.Client.Request.PointInTime;
using EnsureThat;

namespace LanvaRen.UEM.EventLog.Client.Builder
{
    public class ReportContextBuilder : IBuild<ReportsContext>, ITenantBuilder, IQueryBuilder, ICorrelationIdBuilder
    {
        /// <summary>
        /// Upper bound for a query's Limit; larger values are lowered to it.
        /// </summary>
        private const int Max_Searchable = 10_000; //maximum limit supported
        private readonly ReportsContext reportContext;

        private ReportContextBuilder()
        {
            this.reportContext = ReportsContext.CreateReportContext();
        }

        public static ReportContextBuilder Initialize()
        {
            return new ReportContextBuilder();
        }

        public ReportsContext Build()
        {
            return this.reportContext;
        }

        public IQueryBuilder WithTenant(Guid tenantId)
        {
            if (tenantId == Guid.Empty)
            {
                throw new ArgumentException("invalid uuid", nameof(tenantId));
            }

            this.reportContext.WithTenant(tenantId);
            return this;
        }

        public IBuild<ReportsContext> WithQuery(EventLogQuery query)
        {
            // A query must carry at least one sort entry; a null or empty SortBy throws before
            // anything is stored.
            Ensure.That(query, nameof(query)).IsNotNull();
            Ensure.That(query.SortBy, nameof(query.SortBy)).IsNotNull();
            Ensure.That(query.SortBy, nameof(query.SortBy)).HasItems();
            // Clamps the caller's own query object, so a Limit of 25000 becomes 10000 on the
            // instance that was passed in as well.
            if (query.Limit > Max_Searchable)
            {
                query.Limit = Max_Searchable;
            }

            this.reportContext.WithQuery(query);
            return this;
        }

        public ITenantBuilder WithCorrelationId(string correlationId)
        {
            // A null, empty or whitespace-only correlation id is rejected.
            Ensure.That(correlationId, nameof(correlationId)).IsNotEmptyOrWhiteSpace();

            this.reportContext.WithCorrelationId(correlationId);
            return this;
        }
    }
}
