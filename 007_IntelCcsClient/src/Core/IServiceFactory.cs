using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Core
{
    /// <summary>
    /// A factory for service proxies.
    /// </summary>
    internal interface IServiceFactory
    {
        IDisposableService GetServiceProxy(IHttpClientWrapper httpAuthorizedClientWrapper, ProvisioningParameters provisioningParameters);
    }
}
