/*
 * Keeps one correlation id per asynchronous flow in an AsyncLocal, so a value set in a flow
 * reaches its child tasks but not its callers; Log's scope helpers set it and the enricher reads
 * it.
 */
using System.Threading;

namespace EvviNo.Hub.Logging
{
    public static class CorrelationContext
    {
        private static readonly AsyncLocal<string> CorrelationId = new AsyncLocal<string>();

        public static string Current => CorrelationId.Value;

        public static void Set(string correlationId)
        {
            CorrelationId.Value = correlationId;
        }

        public static void Set(System.Guid correlationId)
        {
            Set(correlationId.ToString());
        }

        public static void Clear()
        {
            CorrelationId.Value = null;
        }

        public static string EnsureCorrelationId()
        {
            // Only a null id triggers a new Guid string; an existing id, even an empty one, is
            // kept and set again.
            var correlationId = Current ?? System.Guid.NewGuid().ToString();
            Set(correlationId);
            return Current;
        }
    }
}
