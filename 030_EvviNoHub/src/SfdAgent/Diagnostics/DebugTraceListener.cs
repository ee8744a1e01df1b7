/*
 * Routes System.Diagnostics trace output into Serilog's static Log.Logger and maps trace event
 * types onto Serilog levels. Both TraceEvent overloads ignore null text. They send Critical and
 * Error to Error, Warning to Warning, Information to Debug and Verbose to Verbose. Any other event
 * type, such as Start or Stop, is logged as Error with the event type attached. Plain Write and
 * WriteLine calls go to Debug.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Serilog;

namespace EvviNo.Hub.SfdAgent.Diagnostics
{
    [ExcludeFromCodeCoverage]
    public class DebugTraceListener : TraceListener
    {
        /// <summary>
        /// Shared instance; Logger.AddDebug creates its own DebugTraceListener rather than using
        /// this one.
        /// </summary>
        public static TraceListener Listener { get; } = new DebugTraceListener();

        public override void TraceEvent(TraceEventCache? eventCache, string source, TraceEventType eventType, int id, string? format, params object?[]? args)
        {
            if (format == null)
            {
                return;
            }

            switch (eventType)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    Log.Logger?.Error(format, args);
                    break;
                case TraceEventType.Warning:
                    Log.Logger?.Warning(format, args);
                    break;
                case TraceEventType.Information:
                    // Information events are written at Serilog's Debug level, not Information.
                    Log.Logger?.Debug(format, args);
                    break;
                case TraceEventType.Verbose:
                    Log.Logger?.Verbose(format, args);
                    break;
                default:
                    // For unmapped types, the message is expanded here with string.Format and
                    // logged as a single Message property, with the event type as a second
                    // property.
                    Log.Logger?.Error("{EventType} - {Message}", eventType, string.Format(format, args));
                    break;
            }
        }

        public override void TraceEvent(TraceEventCache? eventCache, string source, TraceEventType eventType, int id, string? message)
        {
            if (message == null)
            {
                return;
            }

            switch (eventType)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    Log.Logger?.Error(message);
                    break;
                case TraceEventType.Warning:
                    Log.Logger?.Warning(message);
                    break;
                case TraceEventType.Information:
                    Log.Logger?.Debug(message);
                    break;
                case TraceEventType.Verbose:
                    Log.Logger?.Verbose(message);
                    break;
                default:
                    Log.Logger?.Error("{EventType} - {Message}", eventType, message);
                    break;
            }
        }

        public override void Write(string? message)
        {
            // No buffering happens: each Write becomes its own Debug event, even when it carries
            // only part of a line.
            Log.Logger?.Debug(message);
        }

        public override void WriteLine(string? message)
        {
            Log.Logger?.Debug(message);
        }
    }
}
