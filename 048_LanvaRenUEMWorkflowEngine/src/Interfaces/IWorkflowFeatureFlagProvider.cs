namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
  using System.Threading.Tasks;

  /// <summary>
  /// Abstraction for feature flag resolution, decoupling the engine from any specific feature flag manager.
  /// </summary>
  public interface IWorkflowFeatureFlagProvider
  {
    /// <summary>
    /// Checks whether the given feature flag is enabled.
    /// </summary>
    /// <param name="featureFlag">The feature flag name.</param>
    /// <returns>True if the flag is enabled.</returns>
    Task<bool> IsFeatureEnabled(string featureFlag);
  }
}
