/*
 * Holds headers for a message under a shared lock. SetHeaders stores an immutable snapshot and
 * refuses to replace a non-empty one. GetHeaders returns that snapshot when it has entries and
 * otherwise falls back to the supplied factory.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;

    /// <summary>
    /// Represents a thread-safe container for the headers of <see cref="LanvaRen.UEM.Messaging.IMessageWithHeaders"/> instances.
    /// </summary>
    internal sealed class MessageHeadersContainer
    {
        internal const string OverwriteHeadersFailure = "Headers have already been set and cannot be modified.";
        private readonly object syncLock = new object();

        private ImmutableList<KeyValuePair<string, object>> receivedHeaders;

        internal IEnumerable<KeyValuePair<string, object>> GetHeaders(Func<IEnumerable<KeyValuePair<string, object>>> createHeaders)
        {
            lock (this.syncLock)
            {
                // A null field gives a null count, which compares as false, so "never set" and
                // "set to empty" both fall through to the factory.
                if (this.receivedHeaders?.Count > 0)
                {
                    return this.receivedHeaders;
                }
            }

            // The factory runs outside the lock and its result is never stored, so it runs again
            // on every call until headers are set.
            return createHeaders();
        }

        internal void SetHeaders(IEnumerable<KeyValuePair<string, object>> headers)
        {
            lock (this.syncLock)
            {
                // Only a non-empty earlier set blocks a new one, so setting [] and then [a]
                // succeeds.
                if (this.receivedHeaders?.Count > 0)
                {
                    throw new InvalidOperationException(OverwriteHeadersFailure);
                }

                // CreateRange enumerates the headers into a new immutable list, so later changes
                // to the caller's collection do not reach the stored headers.
                this.receivedHeaders = ImmutableList.CreateRange(headers);
            }
        }
    }
}
