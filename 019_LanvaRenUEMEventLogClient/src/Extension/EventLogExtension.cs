/*
 * Null-tolerant accessors on EventLog that return Guid.Empty instead of failing.
 */
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System;

namespace LanvaRen.UEM.EventLog.Client.Extension;

using EventLog = LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog;

internal static class EventLogExtension
{
    public static Guid GetCorrelationId(this EventLog eventLog)
    {
        if (eventLog == default)
            return Guid.Empty;

        return ((IMessageBase)eventLog)?.CorrelationId ?? Guid.Empty;
    }

    public static Guid GetUuidSafe(this EventLog eventLog)
    {
        if (eventLog == default) return Guid.Empty;

        // Reading Uuid can throw FormatException, which becomes Guid.Empty, so callers such as
        // Validator treat a malformed id like a missing one.
        try
        {
            return eventLog.Uuid;
        }
        catch (FormatException e)
        {
            return Guid.Empty;
        }
    }
}
