namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// ResourceV1Model
    /// </summary>
    public class ResourceV1Model : ExtensionDataModel
    {
    }
}
