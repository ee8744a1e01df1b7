using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Raises each message it receives to its listeners, who answer it.
    /// </summary>
    public interface IMessageProvider<TRequest, TResponse>
    {
        event Func<TRequest, CancellationToken, Task<TResponse>> OnMessageAsync;
    }
}
