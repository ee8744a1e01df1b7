using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Raises each message it receives to its listeners, who answer it; the same messages come over the Hub as
    /// requests named after its pipe.
    /// </summary>
    public interface IMessageProvider<TRequest, TResponse>
    {
        event Func<TRequest, CancellationToken, Task<TResponse>> OnMessageAsync;

        string PipeName { get; }

        Task<HubResponse> HandleHubIpcRequestAsync(HubMessage hubMessage);
    }
}
