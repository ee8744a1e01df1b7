namespace LanvaRen.UEM.EntitlementService.APIClient.Api
{
    /// <summary>
    /// The V2 endpoint of the entitlement service client, as handed out by the desired state
    /// management's client factory. No operation of it is called by the program, so none is declared.
    /// </summary>
    public interface IEntitlementsV2Api
    {
    }
}
