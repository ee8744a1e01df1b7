namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// ConflictResolutionV1PatchModel
    /// </summary>
    public class ConflictResolutionV1PatchModel : ExtensionDataModel
    {
    }
}
