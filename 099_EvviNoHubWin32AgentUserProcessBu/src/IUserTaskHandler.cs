/*
 * Takes the whole CancellationTokenSource, so the implementation can also trigger cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business;

public interface IUserTaskHandler
{
    Task StartAsync(CancellationTokenSource cancellation);
}
