namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// SubResourceV1Model
    /// </summary>
    public class SubResourceV1Model : ExtensionDataModel
    {
    }
}
