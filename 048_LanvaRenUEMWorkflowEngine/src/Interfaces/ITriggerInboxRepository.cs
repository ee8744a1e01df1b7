namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
  using LanvaRen.UEM.WorkflowEngine.Entity;
  using System.Collections.Generic;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Repository for work in the Workflow.Trigger.Inbox queue.
  /// </summary>
  public interface ITriggerInboxRepository
  {
    /// <summary>
    /// Adds a trigger message to the Workflow.Trigger.Inbox queue.
    /// </summary>
    /// <param name="message">The trigger message.</param>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>Task.</returns>
    Task<int> InsertAsync(
        TriggerMessage message,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Upserts a trigger message in the queue by primary key.
    /// </summary>
    /// <param name="message">The trigger message.</param>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>True if row was updated, false if row was inserted.</returns>
    Task<bool> UpsertAsync(
        TriggerMessage message,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a trigger message entity by its unique identifier.
    /// </summary>
    /// <param name="messageId">The message identifier.</param>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>The trigger message entity.</returns>
    Task<TriggerMessage> GetByMessageIdAsync(
        int messageId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the first N active messages in FIFO order ready for processing.
    /// </summary>
    /// <remarks>
    /// An active message is:
    /// <list type="bullet">
    /// <item>Unclaimed</item>
    /// <item>Due for processing (either ready now, or waiting for backoff)</item>
    /// </list>
    /// <para>
    /// Messages in this list might already contain claim values.
    /// Filtering by claim status and by device for safe concurentcy
    /// is left to the consumer.
    /// </para>
    /// </remarks>
    /// <param name="maxItems">Max items to read.</param>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>A list of messages ready for processing.</returns>
    Task<IReadOnlyList<TriggerMessage>> GetActiveBatchOrderedAsync(
        int maxItems,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the first N unclaimed messages that are ready for processing now.
    /// </summary>
    /// <remarks>
    /// An active message is unclaimed, and not beholden to processing backoff or lockuntil timeouts.
    /// </remarks>
    /// <param name="maxItems">Max items to read.</param>
    /// <param name="utcNow">Current Time UTC.</param>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>A list of unclaimed messages that are ready for processing now.</returns>
    Task<IReadOnlyList<TriggerMessage>> GetDueActiveBatchOrderedAsync(
        int maxItems,
        System.DateTime utcNow,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Deletes a message entity by its unique identifier regardless any claim status.
    /// </summary>
    /// <param name="messageId">The message id of the target message.</param>
    /// <param name="cancellationToken">Propogates notifications that operations should be cancelled.</param>
    Task<bool> DeleteByMessageIdAsync(
        int messageId,
        CancellationToken cancellationToken = default);
  }
}
