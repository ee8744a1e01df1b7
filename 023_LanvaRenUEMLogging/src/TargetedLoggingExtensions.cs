/*
 * Stores a context override in the current log context's data under a fixed key and reads it back,
 * falling back to the shared no-op override.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.Logging;

public static class TargetedLoggingExtensions
{
    private const string ContextOverrideKey = "contextOverride";

    public static void Apply(this IContextOverride contextOverride)
    {
        var logContext = LogContext.Current;
        // Any earlier override is removed before the new one is added, so the data holds at most
        // one override. A new LogContext with the same correlation id then replaces the current
        // one; this flow and flows started from it see the change.
        var contextData = new List<KeyValuePair<string, object>>((logContext.Data ?? Array.Empty<KeyValuePair<string, object>>()).Where(p => p.Key != ContextOverrideKey))
        {
            new KeyValuePair<string, object>(ContextOverrideKey, contextOverride)
        };

        LogContext.Current = new LogContext(logContext.CorrelationId, contextData);
    }

    internal static IContextOverride GetCurrent()
    {
        // Missing data, a missing key, or a value that isn't an IContextOverride all give the
        // no-op override.
        return LogContext.Current.Data?.SingleOrDefault(p => p.Key == ContextOverrideKey).Value
            as IContextOverride ?? NoOpContextOverride.Instance;
    }
}
