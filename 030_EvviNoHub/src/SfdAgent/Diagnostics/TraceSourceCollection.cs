/*
 * Keeps a thread-safe registry of TraceSource objects keyed by name. Each source is created on
 * first request with a switch that passes all levels, and it is flushed and closed when removed.
 */
using System.Collections.Concurrent;
using System.Diagnostics;


namespace EvviNo.Hub.SfdAgent.Diagnostics
{
    public class TraceSourceCollection
    {
        private readonly ConcurrentDictionary<string, TraceSource> traceSources;

        public TraceSourceCollection()
        {
            this.traceSources = new ConcurrentDictionary<string, TraceSource>();
        }

        public TraceSource this[string name] => GetTraceSource(name);

        public bool RemoveTraceSource(string name)
        {
            // Returns false for an unknown name. After removal, a later GetTraceSource with the
            // same name builds a fresh instance.
            if (this.traceSources.TryRemove(name, out var traceSource))
            {
                traceSource.Flush();
                traceSource.Close();
                return true;
            }

            return false;
        }

        public TraceSource GetTraceSource(string name)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one instance
            // is stored and returned to all callers.
            return traceSources.GetOrAdd(name, n => new TraceSource(n) { Switch = new SourceSwitch(n, "All") });
        }
    }
}
