/*
 * Declares the read operations of the event log service client. Search, lite reports, count and
 * device action event search each take a tenant, a correlation id, a query object, a function that
 * produces an access token, and a cancellation token. Point-in-time reports sit in a separate base
 * interface and take a prebuilt ReportsContext instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.EventLog.Client.Request;
using LanvaRen.UEM.EventLog.Client.Request.PointInTime;
using LanvaRen.UEM.EventLog.Client.Response;

namespace LanvaRen.UEM.EventLog.Client
{
    public interface IEventLogServiceReadClient : IEventLogServiceReadClientPointInTime
    {
        Task<EventLogSearchResponse> SearchEventsAsync(
            Guid tenantUuid,
            string correlationId,
            EventLogQuery eventFilter,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);

        Task<EventLogSearchResponse> ReportsLiteAsync(
            Guid tenantUuid,
            string correlationId,
            EventLogQuery eventFilter,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);

        Task<EventLogCountResponse> CountEventsAsync(
            Guid tenantUuid,
            string correlationId,
            EventLogCountQuery eventFilter,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);

        Task<DeviceActionEventsSearchResponse> SearchDeviceActionEventsAsync(
            Guid tenantUuid,
            Guid deviceUuid,
            string correlationId,
            DeviceActionEventsSearchCriteria eventFilter,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);
    }

    public interface IEventLogServiceReadClientPointInTime
    {
        /// <summary>
        /// The tenant, correlation id and query travel inside the context, which
        /// ReportContextBuilder assembles and checks.
        /// </summary>
        Task<EventLogReportsSearchResponse> ReportsAsync(
            ReportsContext reportsContext,
            Func<Task<string>> getAccessTokenFunc,
            CancellationToken cancellationToken);
    }
}
