namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// ResourceV1PatchModel
    /// </summary>
    public class ResourceV1PatchModel : ExtensionDataModel
    {
    }
}
