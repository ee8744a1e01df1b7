/*
 * Extension methods that write to a TraceSource at a chosen severity, while the compiler fills in
 * the caller's file, member and line. The public severity and message-first Trace helpers all
 * funnel into the private Trace overload, which appends a location suffix. That overload hands the
 * text to the args-based Trace, which writes one TraceEvent and also mirrors it to the optional
 * static Logger at a mapped LogLevel. Other helpers put a console writer on a source, filter a
 * listener by level and describe the attached listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.SfdAgent.Diagnostics
{
    public static class TraceSourceExtensions
    {
        /// <summary>
        /// When set, every event passing through the args-based Trace is also sent here; null turns
        /// the mirroring off.
        /// </summary>
        public static ILogger? Logger { get; set; }
        private const string ConsoleListenerName = "EvviNo.Hub.SfdAgent.Listener.Console";

        public static void Error(this TraceSource traceSource, string error,
            [CallerFilePath] string? source = "", [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Overload resolution picks the private Trace here, because its string parameters
            // match more closely than the params object[] public overload.
            traceSource.Trace(TraceEventType.Error, 0, source, method, lineNumber, error);
        }

        public static void Error(this TraceSource traceSource, Exception exception, [CallerFilePath] string? source = "",
            [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // The exception is joined through string.Join, so its ToString output, including type,
            // message and stack trace, becomes the event text.
            traceSource.Trace(TraceEventType.Error, 0, source, method, lineNumber, exception);
        }

        public static void Critical(this TraceSource traceSource, string error,
            [CallerFilePath] string? source = "", [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(TraceEventType.Critical, 0, source, method, lineNumber, error);
        }

        public static void Critical(this TraceSource traceSource, Exception exception,
            [CallerFilePath] string? source = "",
            [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(TraceEventType.Critical, 0, source, method, lineNumber, exception);
        }

        public static void Warning(this TraceSource traceSource, string message,
            [CallerFilePath] string? source = "", [CallerMemberName] string method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(TraceEventType.Warning, 0, source, method, lineNumber, message);
        }

        public static void Information(this TraceSource traceSource, string message,
            [CallerFilePath] string? source = "", [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(TraceEventType.Information, 0, source, method, lineNumber, message);
        }

        public static void Verbose(this TraceSource traceSource, string message,
            [CallerFilePath] string? source = "", [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(TraceEventType.Verbose, 0, source, method, lineNumber, message);
        }

        public static void Trace(
            this TraceSource traceSource,
            string message,
            TraceEventType type,
            [CallerFilePath] string? source = "",
            [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(type, 0, source, method, lineNumber, message);
        }

        public static void Trace(
            this TraceSource traceSource,
            string message,
            TraceEventType type, int id,
            [CallerFilePath] string? source = "",
            [CallerMemberName] string? method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            traceSource.Trace(type, id, source, method, lineNumber, message);
        }

        /// <summary>
        /// Final step of every helper. The arguments are joined with commas, so args {"a", 5}
        /// become "a,5", which is written as a single TraceEvent with the given id and passed to
        /// Logger.
        /// </summary>
        public static void Trace(this TraceSource traceSource, TraceEventType type, int id, params object[] args)
        {
            traceSource.TraceEvent(type, id, string.Join(",", args));
            // Event types that ToLogLevel does not map, such as Start or Stop, reach Logger as
            // LogLevel.None.
            Logger?.Log(type.ToLogLevel(), string.Join(",", args));
        }

        public static void SetSourceLevels(this TraceListener listener, SourceLevels levels = SourceLevels.All)
        {
            // An existing EventTypeFilter is adjusted in place; any other filter, or none, is
            // replaced by a new EventTypeFilter.
            if (listener.Filter is EventTypeFilter eventTypeFilter)
            {
                eventTypeFilter.EventType = levels;
            }
            else
            {
                listener.Filter = new EventTypeFilter(levels);
            }
        }

        public static void AddConsole(this TraceSource traceSource, SourceLevels levels = SourceLevels.All)
        {
           
            // Removing by name first makes a second call replace the console listener rather than
            // add a duplicate.
            traceSource.Listeners.Remove(ConsoleListenerName);
            
            var listener = new TextWriterTraceListener(Console.Out, ConsoleListenerName);
            
            traceSource.Listeners.Add(listener);

            listener.SetSourceLevels(levels);
        }

        public static void RemoveConsole(this TraceSource traceSource)
        {
            traceSource.Listeners.Remove(ConsoleListenerName);
        }

        public static IEnumerable<string> ListListeners(this TraceSource traceSource)
        {
            foreach (TraceListener listener in traceSource.Listeners)
            {
                if (listener is TextWriterTraceListener writerListener)
                {
                    // For writers backed by a FileStream, the file path is appended. For other
                    // writers the null-conditional chain yields null, which interpolates as empty
                    // and leaves the name followed by a trailing space.
                    yield return
                        $"{writerListener.Name} {((writerListener.Writer as StreamWriter)?.BaseStream as FileStream)?.Name}";
                }
                else
                { 
                    // Other listeners fall back to their ToString, which for types that do not
                    // override it is the type name.
                    yield return $"{listener.Name} {listener}";
                }
            }
        }

        private static void Trace(
            this TraceSource traceSource,
            TraceEventType type,
            int id,
            string source,
            string method,
            int lineNumber,
            params object[] args)
        {
            // The path is shortened to a bare file name only when it has no invalid path
            // characters, so "/src/Agent/Worker.cs" becomes "Worker". A null source gives a null
            // comparison, which is false, so it stays null.
            if (source?.IndexOfAny(Path.GetInvalidPathChars()) < 0)
            {
                source = Path.GetFileNameWithoutExtension(source);
            }

            var traceLocation = $" [{source} : {method} : {lineNumber.ToString("00000")}]";

            // The joined message and its suffix go out as one string to the public args-based
            // Trace, which writes and mirrors the event.
            traceSource.Trace(type, id, string.Join(",", args) + traceLocation);
        }

        private static LogLevel ToLogLevel(this TraceEventType traceEventType)
        {
            switch (traceEventType)
            {
                case TraceEventType.Critical:
                    return LogLevel.Critical;
                case TraceEventType.Error:
                    return LogLevel.Error;
                case TraceEventType.Information:
                    return LogLevel.Information;
                case TraceEventType.Verbose:
                    // Verbose maps to Information rather than to Debug or Trace.
                    return LogLevel.Information;
                case TraceEventType.Warning:
                    return LogLevel.Warning;
                default:
                    // All remaining event types map to None.
                    return LogLevel.None;
            }
        }
    }
}
