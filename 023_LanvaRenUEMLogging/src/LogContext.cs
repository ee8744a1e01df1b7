/*
 * Holds a correlation id and optional extra data for the current asynchronous flow in an
 * AsyncLocal. It also exposes service identity strings that are computed once, when the type is
 * first used.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanvaRen.UEM.Logging;

namespace LanvaRen.UEM.Logging;

public sealed class LogContext
{
    public static readonly string ServiceVersion = AssemblyHelper.GetEntryAssemblyVersion();

    public static readonly string ServiceName = AssemblyHelper.GetServiceName();

    public static readonly string ApplicationName = AssemblyHelper.GetApplicationName();

    private static AsyncLocal<LogContext> context = new AsyncLocal<LogContext>();

    public LogContext(Guid correlationId) : this(correlationId, null)
    {
    }

    public LogContext(Guid correlationId, IReadOnlyList<KeyValuePair<string, object>> data)
    {
        CorrelationId = correlationId;
        Data = data;
    }

    public static LogContext Current
    {
        set => context.Value = value;
        get
        {
            // The first read in a flow with no context creates one with a new Guid and stores it,
            // so later reads in the same flow get the same id. A value set inside an awaited child
            // flow doesn't flow back to the caller.
            var logContext = context.Value = context.Value ?? new LogContext(Guid.NewGuid());

            return logContext;
        }
    }

    public Guid CorrelationId { get; }

    public IReadOnlyList<KeyValuePair<string, object>> Data { get; }
}
