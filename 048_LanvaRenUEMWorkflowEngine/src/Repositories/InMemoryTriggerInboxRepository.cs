/*
 * Keeps trigger messages in a dictionary keyed by message id and stands in for a persisted inbox.
 * Every operation runs under one lock, and rows are copied both on the way in and on the way out,
 * so callers never hold a stored row and must write changes back through InsertAsync or
 * UpsertAsync. Ids come from a counter starting at 1, which leaves 0 to mean the message has not
 * been stored yet. The two batch reads return Active rows oldest-published first, and the second
 * also applies the dispatch backoff rule.
 */
namespace LanvaRen.UEM.WorkflowEngine.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using Task = System.Threading.Tasks.Task;
    using LanvaRen.UEM.WorkflowEngine.ExecutionChecks;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;

    /// <summary>
    /// In-memory inbox for tests and local tooling.
    /// </summary>
    public sealed class InMemoryTriggerInboxRepository : ITriggerInboxRepository
    {
        /// <summary>
        /// Guards both rows and nextMessageId, so assigning an id and storing its row happen as one
        /// step.
        /// </summary>
        private readonly object sync = new object();
        private readonly Dictionary<int, TriggerMessage> rows = new Dictionary<int, TriggerMessage>();
        /// <summary>
        /// Next id to hand out; starting at 1 keeps 0 free as the "not yet stored" marker that
        /// UpsertAsync checks.
        /// </summary>
        private int nextMessageId = 1;

        /// <inheritdoc />
        public Task<int> InsertAsync(TriggerMessage message, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            lock (this.sync)
            {
                var id = this.nextMessageId++;
                // The id is written onto the caller's object before cloning, so the caller and the
                // stored copy both carry it; the first insert returns 1 and sets message.MessageId
                // to 1.
                message.MessageId = id;
                this.rows[id] = Clone(message);
                return Task.FromResult(id);
            }
        }

        /// <inheritdoc />
        public Task<bool> UpsertAsync(TriggerMessage message, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            lock (this.sync)
            {
                // Zero means never stored, so an id is assigned here exactly as InsertAsync does.
                if (message.MessageId == 0)
                {
                    var id = this.nextMessageId++;
                    message.MessageId = id;
                    this.rows[id] = Clone(message);
                    return Task.FromResult(true);
                }

                // A nonzero id is stored as given: it replaces a row with that id or adds one if
                // none exists, and the counter does not move. Both branches return true.
                this.rows[message.MessageId] = Clone(message);
                return Task.FromResult(true);
            }
        }

        /// <inheritdoc />
        public Task<TriggerMessage> GetByMessageIdAsync(int messageId, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            lock (this.sync)
            {
                // An unknown id gives a completed task with a null result rather than an
                // exception.
                return Task.FromResult(this.rows.TryGetValue(messageId, out var value) ? Clone(value) : null);
            }
        }

        /// <inheritdoc />
        public Task<IReadOnlyList<TriggerMessage>> GetActiveBatchOrderedAsync(int maxItems, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A zero or negative size returns an empty list straight away, without taking the
            // lock.
            if (maxItems <= 0)
            {
                return Task.FromResult<IReadOnlyList<TriggerMessage>>(Array.Empty<TriggerMessage>());
            }

            lock (this.sync)
            {
                // Take runs after ordering, so with maxItems 2 and Active rows published at 10:00,
                // 09:00 and 11:00, the 09:00 and 10:00 rows come back.
                var rows = this.rows.Values
                    .Where(m => m.Status == TriggerMessageStatus.Active)
                    .OrderBy(m => m.PublishedAtUtc)
                    .Take(maxItems)
                    .Select(Clone)
                    .ToList();
                return Task.FromResult<IReadOnlyList<TriggerMessage>>(rows);
            }
        }

        public Task<IReadOnlyList<TriggerMessage>> GetDueActiveBatchOrderedAsync(int maxItems, DateTime utcNow, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (maxItems <= 0)
            {
                return Task.FromResult<IReadOnlyList<TriggerMessage>>(Array.Empty<TriggerMessage>());
            }

            lock (this.sync)
            {
                // A row must also pass the backoff check on its attempt count and last attempt
                // time. The caller supplies utcNow, so the due cutoff is not read from the clock
                // here.
                var rows = this.rows.Values
                    .Where(m => m.Status == TriggerMessageStatus.Active &&
                        WorkflowExecutionBackoff.IsPendingTriggerDispatchAttemptDue(m.AttemptCount, m.LastAttemptAtUtc, utcNow))
                    .OrderBy(m => m.PublishedAtUtc)
                    .Take(maxItems)
                    .Select(Clone)
                    .ToList();
                return Task.FromResult<IReadOnlyList<TriggerMessage>>(rows);
            }
        }

        /// <inheritdoc />
        public Task<bool> DeleteByMessageIdAsync(int messageId, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            lock (this.sync)
            {
                // True only when a row with that id existed and was removed.
                return Task.FromResult(this.rows.Remove(messageId));
            }
        }

        /// <summary>
        /// Copies the fields one by one, so any TriggerMessage property not listed here is dropped
        /// on every write and read.
        /// </summary>
        private static TriggerMessage Clone(TriggerMessage source)
        {
            return new TriggerMessage
            {
                MessageId = source.MessageId,
                TriggerId = source.TriggerId,
                WorkflowUuid = source.WorkflowUuid,
                WorkflowVersion = source.WorkflowVersion,
                TriggerSource = source.TriggerSource,
                Evaluation = source.Evaluation,
                EvaluationData = source.EvaluationData,
                CorrelationId = source.CorrelationId,
                PublishedAtUtc = source.PublishedAtUtc,
                Status = source.Status,
                AttemptCount = source.AttemptCount,
                LastAttemptAtUtc = source.LastAttemptAtUtc,
            };
        }
    }
}
