/*
 * Exports each event log named in the package through the helper, one log after another, into the
 * output path. The path-only overload uses each entry's own TimeBegin offset. The window overload
 * applies the caller's start and end to every log. CollectLatest builds a one-day window ending
 * now and reuses the window overload. Exceptions reaching this class are logged, not thrown.
 */
using EvviNo.Hub.Logging;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using EvviNo.WUA.Diagnostic.Business.DeviceEventLog.Helper;
using Microsoft.Extensions.Logging;
using System;

namespace EvviNo.WUA.Diagnostic.Business.DeviceEventLog
{
    /// <summary>
    /// Collect the Event logs from the specified local log type in the device.
    /// </summary>
    public class EventLogCollector : IDiagnosticCollector
    {
        private readonly IEventLogCollectionHelper eventLogCollectionHelper;
        private readonly ILogger<EventLogCollector> logger;

        /// <summary>
        /// Unlike the other collectors, this class has no constructor that creates its own logger,
        /// so one must be supplied.
        /// </summary>
        public EventLogCollector(IEventLogCollectionHelper eventLogCollectionHelper, ILogger<EventLogCollector> logger)
        {
            this.eventLogCollectionHelper = eventLogCollectionHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public void Collect(PackageItem packageItem, string tempOutputPath)
        {
            try
            {
                if (packageItem?.EventLogs?.Count == 0)
                {
                    return;
                }

                foreach (var eventLog in packageItem.EventLogs)
                {
                    // TimeBegin is passed as a minute offset; the helper adds it to the current
                    // time to get the start, so a negative offset reaches into the past.
                    this.eventLogCollectionHelper.ExportEventLogsToFile(tempOutputPath, eventLog.Name, eventLog.TimeBegin);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Event Log collection failed.");
            }
        }

        /// <inheritdoc/>
        public void Collect(PackageItem packageItem, DateTime startTime, DateTime endTime, string tempOutputPath)
        {
            try
            {
                if (packageItem?.EventLogs?.Count == 0)
                {
                    return;
                }

                foreach (var eventLog in packageItem.EventLogs)
                {
                    // Every log in the package shares the same window here, and each entry's
                    // TimeBegin is not used.
                    this.eventLogCollectionHelper.ExportEventLogsToFile(tempOutputPath, eventLog.Name, startTime, endTime);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Event Log collection failed.");
            }
        }

        /// <summary>
        /// Collect the event logs of the last day.
        /// </summary>
        /// <param name="packageItem">Filter/Package item details.</param>
        /// <param name="tempOutputPath">Output path.</param>
        public void CollectLatest(PackageItem packageItem, string tempOutputPath)
        {
            // Both bounds are local times that the helper converts to UTC for the query; a call at
            // 10:00 exports from 10:00 the previous day up to 10:00 now.
            var endTime = DateTime.Now;
            var startTime = endTime.AddDays(-1);
            this.Collect(packageItem, startTime, endTime, tempOutputPath);
        }
    }
}
