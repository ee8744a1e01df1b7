namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Invoke launch virtual resource.
/// </summary>
public interface IVirtualAppResourceLaunchHelper
{
    /// <summary>
    /// Try launching URI outside job for resource entitlement.
    /// </summary>
    /// <param name="resourcePath">Resource path.</param>
    /// <param name="arguments">Arguments.</param>
    /// <param name="fallbackUri">Fallback URI activation protocol from Intelligent Hub.</param>
    /// <returns>True on success; otherwise False.</returns>
    bool TryLaunchUriOutsideJob(string resourcePath, string arguments, string fallbackUri);

    /// <summary>
    /// Try launching URI via JalsaTro for resource entitlement.
    /// </summary>
    /// <param name="uri">Virtual app launch URI, like appID, aw-appx, thinapp identifiers.</param>
    /// <param name="fallbackUri">Fallback URI activation protocol from Intelligent Hub.</param>
    /// <returns>True is success; otherwise False.</returns>
    public bool TryLaunchUriViaJalsaTro(string uri, string fallbackUri);
}
