/*
 * Redirects System.Diagnostics trace output into the global Serilog logger. Both TraceEvent
 * overloads map the trace event type to a Serilog level, and Write and WriteLine log at Debug. The
 * one instance is exposed through Listener, and Log's static constructor adds it to
 * Trace.Listeners, so Trace calls anywhere in the process reach Serilog. Every call reaches the
 * logger through the null-conditional operator.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Logging
{
    [ExcludeFromCodeCoverage]
    internal class DebugTraceListener : TraceListener
    {
        /// <summary>
        /// Private, so the instance held by Listener is the only one.
        /// </summary>
        private DebugTraceListener()
        {
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // looks like some trace methods can be called with null format, examples include
            // setting debug flags on elevated trouble shooter
            if (format == null)
            {
                return;
            }

            switch (eventType)
            {
                // Critical and Error both map to Error, while Information is lowered to Debug.
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    // The trace format string is passed as a Serilog message template, so
                    // positional holes such as {0} bind to args by position.
                    Serilog.Log.Logger?.Error(format, args);
                    break;
                case TraceEventType.Warning:
                    Serilog.Log.Logger?.Warning(format, args);
                    break;
                case TraceEventType.Information:
                    Serilog.Log.Logger?.Debug(format, args);
                    break;
                case TraceEventType.Verbose:
                    Serilog.Log.Logger?.Verbose(format, args);
                    break;
                // The remaining types (Start, Stop, Suspend, Resume, Transfer) are logged as Error
                // with the type name prefixed, so Start with "init" becomes "Start - init".
                default:
                    Serilog.Log.Logger?.Error(eventType + " - " + format, args);
                    break;
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // A null message is dropped here, the same way a null format is dropped in the other
            // overload.
            if (message == null)
            {
                return;
            }

            switch (eventType)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    Serilog.Log.Logger?.Error(message);
                    break;
                case TraceEventType.Warning:
                    Serilog.Log.Logger?.Warning(message);
                    break;
                case TraceEventType.Information:
                    Serilog.Log.Logger?.Debug(message);
                    break;
                case TraceEventType.Verbose:
                    Serilog.Log.Logger?.Verbose(message);
                    break;
                default:
                    Serilog.Log.Logger?.Error(eventType + " - " + message);
                    break;
            }
        }

        /// <summary>
        /// Each Write becomes a separate Debug event; partial writes are not buffered into one
        /// line.
        /// </summary>
        public override void Write(string message)
        {
            Serilog.Log.Logger?.Debug(message);
        }

        public override void WriteLine(string message)
        {
            Serilog.Log.Logger?.Debug(message);
        }

        public static TraceListener Listener { get; } = new DebugTraceListener();
    }
}
