/*
 * Protocol handler whose Start does nothing and whose Stop returns an already completed task.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public class DefaultHostProtocolHandler : IHostProtocolHandler
{
    #region IHostProtocolHandler Members

    public Task Stop()
    {
        return Task.CompletedTask;
    }

    public void Start(IHostSecurity security)
    {
    }

    #endregion
}
