/*
 * Sends agent lifecycle events to the BIOS password facade. The delayed-startup event runs the
 * one-time password check, and lock or logon events retry a reset that was deferred; every other
 * event returns a completed task.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;

namespace VELVEREN.Win32.Unified.Profiles
{
    public class BiosPasswordFacadeStartup : Win32AgentEventSubscriberBase
    {
        private readonly IBiosPasswordFacade biosPasswordFacade;

        public BiosPasswordFacadeStartup(
            IBiosPasswordFacade biosPasswordFacade,
            IWin32TaskScheduler taskScheduler
        ) : base(taskScheduler)
        {
            this.biosPasswordFacade = biosPasswordFacade;
        }

        protected override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            var taskStatus = Task.CompletedTask;
            var agentEvent = agentContext.Event;
            // Events not listed here fall through and keep Task.CompletedTask.
            switch (agentEvent)
            {
                case Win32AgentEvent.Initialize_StartupDelayed:
                    taskStatus = biosPasswordFacade.RunBiosOneTimePasswordCheckAsync();
                    break;
                case Win32AgentEvent.SessionChange_Lock:
                case Win32AgentEvent.SessionChange_Logon:
                    // Lock and logon both run the deferred-reset retry, which returns at once
                    // unless an earlier check set the failure flag.
                    taskStatus = biosPasswordFacade.ProcessBiosPasswordResetAsync();
                    break;
            }

            return taskStatus;
        }
    }
}
