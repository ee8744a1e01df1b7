namespace EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
    using VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience;

    /// <summary>
    /// Main class where Event Subscribtion done for Win32Agent
    /// </summary>
    public class EnrollmentResilienceBusinessStartup : Win32AgentEventSubscriberBase
    {
        private readonly IEnrollmentResilienceBusiness enrollmentResilienceBusiness;
        private readonly ILogger<EnrollmentResilienceBusinessStartup> logger;
        private readonly IDeferredEnrollmentHelper deferredEnrollmentHelper;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollmentResilienceBusinessStartup"/> class.
        /// </summary>
        /// <param name="enrollmentResilienceBusiness">Enrollment Resilience Business</param>
        /// <param name="taskScheduler">Helper</param>
        /// <param name="enrollmentStatusManager">EnrollmentStatus Manager</param>
        /// <param name="logger">Logger</param>
        /// <param name="deferredEnrollmentHelper">Deferred Enrollment Helper.</param>
        public EnrollmentResilienceBusinessStartup(IEnrollmentResilienceBusiness enrollmentResilienceBusiness, IWin32TaskScheduler taskScheduler, IEnrollmentStatusManager enrollmentStatusManager, ILogger<EnrollmentResilienceBusinessStartup> logger, IDeferredEnrollmentHelper deferredEnrollmentHelper)
            : base(taskScheduler)
        {
            this.enrollmentResilienceBusiness = enrollmentResilienceBusiness;
            this.logger = logger;
            this.deferredEnrollmentHelper = deferredEnrollmentHelper;
            this.enrollmentStatusManager = enrollmentStatusManager;
        }

        /// <summary>
        /// Overridable method to handle Session Logon Event
        /// </summary>
        /// <param name="agentContext">Win32 agent context</param>
        /// <returns>Task result</returns>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (!agentContext.Enrolled && !await this.deferredEnrollmentHelper.ShouldDeferEnrollAsync(true).ConfigureAwait(false))
            {
                switch (agentContext.Event)
                {
                    case Win32AgentEvent.SessionChange_Logon:
                        this.logger.LogInformation("Handling: {Event}", agentContext.Event);
                        this.enrollmentResilienceBusiness.InsertEventToEventManager(EventType.StartUp);
                        break;
                    case Win32AgentEvent.NetworkChange_InternetAvailable:
                        this.logger.LogInformation("Handling: {Event}", agentContext.Event);
                        this.enrollmentResilienceBusiness.InsertEventToEventManager(EventType.NetworkChangeImmediate);
                        break;
                }
            }

            // Saving the UDID upon upgrade, and updating the UDID if the agent is uninstalled from .NET Agent and reinstalled with LORDADEX Agent.
            if (agentContext.Enrolled && agentContext.Event == Win32AgentEvent.MachineSessionUnlocked)
            {
                if (string.IsNullOrWhiteSpace(await this.enrollmentStatusManager.GetAgentDeviceUdidAsync().ConfigureAwait(false)))
                {
                    await this.enrollmentStatusManager.UpdateAgentDeviceUdidAsync().ConfigureAwait(false);
                }
            }
        }
    }
}
