/*
 * Starts reboot evaluation and scheduling when the agent reports a delayed-startup or
 * session-change event, but only on an enrolled device that has a logged-on user.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;

namespace VELVEREN.Win32.Unified.MultiUser
{
    public class EvaluateRebootStartup : Win32AgentEventSubscriberBase
    {
        private readonly IEvaluateReboot evaluateReboot;
        private readonly IHelper helper;

        public EvaluateRebootStartup(
            IEvaluateReboot evaluateReboot,
            IWin32TaskScheduler taskScheduler,
            IHelper helper
        ) : base(taskScheduler)
        {
            this.evaluateReboot = evaluateReboot;
            this.helper = helper;
        }

        protected override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext?.Enrolled == true && helper.IsLoggedOn())
            {
                // The prefix test matches any session-change event, for example
                // SessionChange_Logon or SessionChange_Lock. A null context has already failed the
                // Enrolled check above.
                if (agentContext?.Event == Win32AgentEvent.Initialize_StartupDelayed || agentContext != null && agentContext.Event.ToString().StartsWith("SessionChange_")) {
                    // The task is not awaited, so this handler returns before the evaluation
                    // finishes.
                    evaluateReboot.EvaluateAndScheduleRebootsAsync();
                }
            }
            
            return Task.CompletedTask;
        }
    }
}
