/*
 * Connects the agent's event subscription to the reassignment handler by forwarding each agent
 * event together with this subscriber's task scheduler and that scheduler's cancellation token.
 */
using VELVEREN.Win32.Utilities;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment
{
    public class ReassignmentHandlerStartup : Win32AgentEventSubscriberBase
    {
        private readonly IHandleReassignment reassignmentHandler;

        public ReassignmentHandlerStartup(
            IHandleReassignment reassignmentHandler,
            IWin32TaskScheduler taskScheduler)
            : base(taskScheduler)
        {
            this.reassignmentHandler = reassignmentHandler;
        }

        protected override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            return reassignmentHandler.OnWin32AgentEventAsync(
                this.TaskScheduler,
                agentContext,
                TaskScheduler.Cancellation);
        }
    }
}
