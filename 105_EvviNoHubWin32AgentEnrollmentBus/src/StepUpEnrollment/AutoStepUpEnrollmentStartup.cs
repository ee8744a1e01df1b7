/*
 * Starts the automatic Step-Up check from agent lifecycle events delivered through the subscriber
 * base class. Two events reach IAutoStepUpEnrollmentHandler.TriggerAutoStepUpAsync: the
 * enrolled-startup event and a user logon, and each only when the agent context reports the device
 * as enrolled. Every other event passes through the switch with no effect.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    /// <summary>
    /// Listens for device logon and post-boot agent lifecycle events and triggers the
    /// device-side Step-Up enrollment when the device qualifies (see <see cref="AutoStepUpEnrollmentHandler"/>).
    /// </summary>
    public class AutoStepUpEnrollmentStartup : Win32AgentEventSubscriberBase
    {
        private readonly IAutoStepUpEnrollmentHandler autoStepUpEnrollmentHandler;
        private readonly ILogger<AutoStepUpEnrollmentStartup> logger;

        public AutoStepUpEnrollmentStartup(
            IWin32TaskScheduler taskScheduler,
            IAutoStepUpEnrollmentHandler autoStepUpEnrollmentHandler,
            ILogger<AutoStepUpEnrollmentStartup> logger) : base(taskScheduler)
        {
            this.autoStepUpEnrollmentHandler = autoStepUpEnrollmentHandler;
            this.logger = logger;
        }

        /// <summary>
        /// The trigger is awaited inline, so this handling ends only after the eligibility check
        /// and any enrollment have finished. The scheduler's cancellation token is passed so the
        /// scheduler can stop it, and the returned boolean is ignored.
        /// </summary>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {
                switch (agentContext.Event)
                {
                    // The when clauses require Enrolled, so a startup or logon on a device that is
                    // not enrolled matches neither case and does nothing.
                    case Win32AgentEvent.Initialize_EnrolledStartup when agentContext.Enrolled:
                    case Win32AgentEvent.SessionChange_Logon when agentContext.Enrolled:
                        logger.LogInformation(
                            "AutoStepUp: {Event} on enrolled device, isReassigned{Reassignment}, triggering auto step-up.",
                            agentContext.Event,
                            agentContext.Reassignment);
                        await autoStepUpEnrollmentHandler.TriggerAutoStepUpAsync(TaskScheduler.Cancellation).ConfigureAwait(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so a failing trigger never escapes into
                // the base class's event dispatch.
                logger.LogError(ex, "AutoStepUp: unhandled error handling {Event}.", agentContext.Event);
            }
        }
    }
}
