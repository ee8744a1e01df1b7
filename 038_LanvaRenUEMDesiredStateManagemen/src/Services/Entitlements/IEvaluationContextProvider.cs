/*
 * Declares asynchronous building of a string-keyed entitlement context dictionary for a Device.
 */
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface IEvaluationContextProvider
    {
        Task<Dictionary<string, object>> GetEntitlementContextAsync(Device device);
    }
}
