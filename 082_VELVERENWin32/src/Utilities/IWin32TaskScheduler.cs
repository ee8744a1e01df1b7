using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// The agent service's scheduler as its modules see it: the agent events, the service's cancellation and its enrolled/upgrade gates.
    /// </summary>
    public interface IWin32TaskScheduler
    {
        event Func<Win32AgentContext, Task> OnWin32AgentEvent;

        event Func<Task> ResetBusinessThreads;

        IObservable<Win32AgentContext> AgentContext { get; }

        CancellationToken Cancellation { get; }

        ManualResetEvent ContinueUpgradeEvent { get; }

        ManualResetEvent AgentEnrolledEvent { get; }
    }
}
