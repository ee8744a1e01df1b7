namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Runner wakes up to drain the Workflow.Trigger.Inbox. What this version guarantees:
  /// <list type="bullet">
  /// <item>
  /// An extra wake-up never starts a second drain in parallel (single pump per service instance)
  /// </item>
  /// <item>
  /// Missed notification never causes infinite polling (each iteration waits on the signal itself)
  /// </item>
  /// </list>
  /// </summary>
  public interface IWorkflowTriggerDispatchSignal
  {
    /// <summary>
    /// Wakes up the runner to drain the Workflow.Trigger.Inbox.
    /// </summary>
    void SignalWorkAvailable();

    /// <summary>
    /// Waits for a signal to wake up the runner to drain the Workflow.Trigger.Inbox.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Task that completes when the pump should re-check work and queue state.</returns>
    Task WaitForSignalAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Drops any pending wake-ups until work has been completely cleared.
    /// </summary>
    void DiscardWakeSignals();
  }
}
