namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Host-agnostic background lifecycle for the trigger ingress runner.
  /// </summary>
  public interface ITriggerInboxDispatcherRunner
  {
    /// <summary>
    /// Starts the background processing task.
    /// </summary>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>Task.</returns>
    Task StartAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Stops the background processing task.
    /// </summary>
    /// <param name="cancellationToken">Propagates notification that operation should be cancelled.</param>
    /// <returns>Task.</returns>
    Task StopAsync(CancellationToken cancellationToken = default);
  }
}
