/*
 * Publishes telemetry objects through an EventSource. Each of the four public methods passes an
 * object's Name and ToString() text to one shared event, id 100. That event is written only when a
 * listener has enabled the source and analytics was allowed at construction.
 */
using System.Diagnostics.Tracing;

namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry;

public class TelemetrySource : EventSource, ITelemetry
{
    public TelemetrySource(string eventSourceName, bool analyticsEnabled) : base(eventSourceName)
    {
        AnalyticsEnabled = analyticsEnabled;
    }

    public bool AnalyticsEnabled { get; }

    /// <summary>
    /// NonEvent keeps EventSource from treating these public wrappers as events of their own.
    /// </summary>
    [NonEvent]
    public void Action(ITelemetryAction action)
    {
        EventWrite(action.Name, action.ToString());
    }

    [NonEvent]
    public void Event(ITelemetryEvent tEvent)
    {
        EventWrite(tEvent.Name, tEvent.ToString());
    }

    [NonEvent]
    public void Exception(ITelemetryException exception)
    {
        EventWrite(exception.Name, exception.ToString());
    }

    [NonEvent]
    public void Impression(ITelemetryImpression impression)
    {
        EventWrite(impression.Name, impression.ToString());
    }

    /// <summary>
    /// The id here must match the 100 passed to WriteEvent. The message template shows only the
    /// name.
    /// </summary>
    [Event(100, Level = EventLevel.Informational, Keywords = Keywords.Telemetry, Message = "{0}")]
    private void EventWrite(string name, string message)
    {
        // Both checks happen after the caller has already built the payload string.
        if (IsEnabled() && AnalyticsEnabled)
        {
            WriteEvent(100, name, message);
        }
    }

    #region Nested type: Keywords

    public static class Keywords
    {
        /// <summary>
        /// Bit 5 gives keyword value 32.
        /// </summary>
        public const EventKeywords Telemetry = (EventKeywords)(1 << 5);
    }

    #endregion
}
