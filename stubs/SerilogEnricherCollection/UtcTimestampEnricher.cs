// Stand-in for the SerilogEnricherCollection package, which the registry does not serve:
// only the members the parts call, written from those callers.
using System;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace SerilogEnricherCollection.Enricher
{
    /// <summary>
    /// Adds the event's time in UTC as the property "UtcTimestamp" (the log templates print it).
    /// </summary>
    public class UtcTimestampEnricher : ILogEventEnricher
    {
        public const string PropertyName = "UtcTimestamp";

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(PropertyName, logEvent.Timestamp.UtcDateTime));
        }
    }

    public static class UtcTimestampEnricherExtensions
    {
        /// <summary>
        /// Enrich log events with "UtcTimestamp".
        /// </summary>
        public static LoggerConfiguration WithUtcTimestamp(this LoggerEnrichmentConfiguration enrich) =>
            enrich.With<UtcTimestampEnricher>();
    }
}
