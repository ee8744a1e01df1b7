namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// SubResourceV2Model
    /// </summary>
    public class SubResourceV2Model : ExtensionDataModel
    {
    }
}
