using LanvaRen.UEM.EntitlementService.APIClient.Api;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    /// <summary>
    /// A factory to retrieve instances of the latest version of the entitlement service client.
    /// </summary>
    /// <remarks>
    /// This ensures that our code is not entirely coupled to a specific version of the client.
    /// </remarks>
    public interface IEntitlementServiceClientFactory
    {
        /// <summary>
        /// Retrieves an instance of the V1 endpoint of entitlement service client.
        /// </summary>
        IEntitlementsV1Api GetInstance(Dictionary<string, string> headers = null);

        /// <summary>
        /// Retrieves an instance of the V2 endpoint of entitlement service client.
        /// </summary>
        IEntitlementsV2Api GetInstanceV2(Dictionary<string, string>? headers = null);
    }
}
