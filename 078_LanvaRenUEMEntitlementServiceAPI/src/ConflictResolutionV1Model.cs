namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// ConflictResolutionV1Model
    /// </summary>
    public class ConflictResolutionV1Model : ExtensionDataModel
    {
    }
}
