/*
 * Serilog enricher that copies the current flow's correlation id from CorrelationContext onto each
 * log event as a CorrelationId property.
 */
using Serilog.Core;
using Serilog.Events;

namespace EvviNo.Hub.Logging
{
    public class CorrelationIdEnricher : ILogEventEnricher
    {
        public const string CorrelationIdPropertyName = "CorrelationId";

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            string correlationId = CorrelationContext.Current;
            // A null or empty id adds nothing, so events logged outside any correlation scope
            // carry no CorrelationId and HubLogFormatter prints no id bracket.
            if (!string.IsNullOrEmpty(correlationId))
            {
                var correlationIdProperty = propertyFactory.CreateProperty(CorrelationIdPropertyName, correlationId);
                logEvent.AddOrUpdateProperty(correlationIdProperty);
            }
        }
    }
}
