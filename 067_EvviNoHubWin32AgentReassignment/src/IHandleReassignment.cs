/*
 * Declares the agent-side reassignment coordinator: it exposes a helper, raises
 * ReassignmentComplete with a boolean outcome, runs a monitor and agent-event handling on a
 * supplied task scheduler with a cancellation token, and manages event-manager jobs, optionally
 * dated, and scheduler subscriptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities;
using EvviNo.Hub.Win32Agent.Reassignment.UserReassignment;

namespace EvviNo.Hub.Win32Agent.Reassignment
{
    public interface IHandleReassignment
    {
        event Action<bool> ReassignmentComplete;
        IReassignmentHelper ReassignmentHelper { get; }

        Task<bool> ReassignDeviceToCurrentUserAsync();

        Task ReassignmentMonitorAsync(IWin32TaskScheduler taskScheduler, CancellationToken cancellation);

        Task OnWin32AgentEventAsync(IWin32TaskScheduler taskScheduler, Win32AgentContext agentContext,
            CancellationToken cancellation);

        Task AddReassignmentJobToEventManagerAsync(EventType eventType, DateTime? dateTime = null);
        Task SubscribeReassignmentSchedulerAsync();

        void UnsubscribeReassignmentToastScheduler();
    }
}
