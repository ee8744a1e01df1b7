/*
 * Contract for a host transport: Start with the host security, and an asynchronous Stop.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public interface IHostProtocolHandler
{
    public Task Stop();
    public void Start(IHostSecurity security);
}
