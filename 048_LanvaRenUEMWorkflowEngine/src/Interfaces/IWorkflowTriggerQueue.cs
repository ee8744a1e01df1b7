namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Durable ingress queue management for workflow triggers.
  /// </summary>
  public interface IWorkflowTriggerQueue
  {
    /// <summary>
    /// Enqueues a trigger for background processing.
    /// </summary>
    /// <param name="message">The trigger message.</param>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>Task.</returns>
    Task EnqueueAsync(
        Entity.TriggerMessage message,
        CancellationToken cancellationToken = default);
  }
}
