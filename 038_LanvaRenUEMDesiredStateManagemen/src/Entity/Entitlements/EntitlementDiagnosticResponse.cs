namespace LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

public class EntitlementDiagnosticResponse
{
    /// <summary>
    /// Gets or sets the resources response.
    /// </summary>
    /// <value>The resources response.</value>
    public EntitlementResourcesResponse? ResourcesResponse { get; set; }

    /// <summary>
    /// Gets or sets the es diagnostic.
    /// </summary>
    /// <value>The es diagnostic.</value>
    public object? EsDiagnostic { get; set; }
}
