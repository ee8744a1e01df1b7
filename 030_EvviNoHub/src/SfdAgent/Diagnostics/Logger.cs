/*
 * Static entry point for the agent's diagnostics. It offers a lazily created shared TraceSource
 * and helpers that attach or detach a console writer and a DebugTraceListener on the global
 * Trace.Listeners collection. It also holds a registry of named trace sources and factories for
 * Microsoft.Extensions.Logging loggers backed by Serilog. The listener fields remember the
 * instances they added, so the Remove methods detach those same objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Serilog;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace EvviNo.Hub.SfdAgent.Diagnostics

{
    public static class Logger
    {
        internal const string LogNameScopePropertyName = "EvviNo.Hub.SfdAgent.Log.Name";
        
        private const string SourceName = "EvviNo.Hub.SfdAgent";

        private const string ConsoleListenerName = "EvviNo.Hub.SfdAgent.Listener.Console";
        public static TraceSource TraceSource
        {
            // Created on first access, with a switch named after the source that lets every level
            // through.
            get => traceSource ?? (traceSource = new TraceSource(SourceName) { Switch = new SourceSwitch(SourceName, "All") });
        }

        public static void AddConsole()
        {
            // Drops the console listener added by an earlier call before a new one is created, so
            // repeated calls do not stack several writers on Console.Out.
            Trace.Listeners.Remove(consoleTraceListener);

            consoleTraceListener = new TextWriterTraceListener(Console.Out, "EvviNo.Hub.SfdAgent.Listener.Console");
            if (!Trace.Listeners.Contains(consoleTraceListener))
            {
                Trace.Listeners.Add(consoleTraceListener);
            }
        }

        public static void RemoveConsole()
        {
            Trace.Listeners.Remove(consoleTraceListener);
        }

        public static void AddDebug()
        {
            // Reuses the first DebugTraceListener created, so repeated AddDebug calls attach it at
            // most once.
            debugTraceListener = debugTraceListener ?? new DebugTraceListener();
            if (!Trace.Listeners.Contains(debugTraceListener))
            {
                Trace.Listeners.Add(debugTraceListener);
            }
        }

        public static void RemoveDebug()
        {
            // The field is kept after removal, so a later AddDebug re-adds the same listener
            // instance.
            Trace.Listeners.Remove(debugTraceListener);
        }

        public static TraceSource GetTraceSource(string name)
        {
            // Delegates to the shared registry, which creates the named source on first request.
            return TraceSourceCollection.GetTraceSource(name);
        }

        public static bool RemoveTraceSource(string name)
        {
            return TraceSourceCollection.RemoveTraceSource(name);
        }

        public static ILogger CreateLogger(string categoryName)
        {
            // A short-lived factory is built on each call. Because dispose is false, disposing the
            // factory at the end of the method does not dispose the Serilog logger it writes
            // through.
            using var loggerFactory = LoggerFactory.Create(
                            builder => builder.AddSerilog(dispose:false)
                            );

            return loggerFactory.CreateLogger(categoryName);
        }

        public static ILogger<T> CreateLogger<T>()
        {
            using var loggerFactory = LoggerFactory.Create(
                            builder => builder.AddSerilog(dispose:false)
                            );

            return loggerFactory.CreateLogger<T>();
        }

        /// <summary>
        /// Wraps the file name in a dictionary under LogNameScopePropertyName so scope-aware
        /// providers can expose it as a named property. Disposing the returned object ends the
        /// scope.
        /// </summary>
        public static IDisposable BeginLogFileScope(this ILogger logger, string logFileName)
        {
            return logger.BeginScope(new Dictionary<string, object>
            {
                {LogNameScopePropertyName, logFileName}
            });
        }


        private static TraceSource? traceSource;
        /// <summary>
        /// Registry behind GetTraceSource and RemoveTraceSource, separate from the single
        /// TraceSource property.
        /// </summary>
        private static readonly TraceSourceCollection TraceSourceCollection = new TraceSourceCollection();
        /// <summary>
        /// Holds the instance created by AddDebug so RemoveDebug can detach it.
        /// </summary>
        private static TraceListener? debugTraceListener;
        private static TraceListener? consoleTraceListener;
    }
}
