using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.DSM.Deem
{
    /// <summary>
    /// Starts the DEEM Health Monitor when the Hub event loop is ready,
    /// provided a DEEM policy is already stored from a previous apply.
    /// Stops the monitor when the Hub shuts down.
    /// </summary>
    public class DeemHealthMonitorStartup : Win32AgentEventSubscriberBase
    {
        private readonly IDeemPolicyStore policyStore;
        private readonly IDeemHealthMonitorCoordinator monitorCoordinator;
        private readonly ILogger<DeemHealthMonitorStartup> logger;

        public DeemHealthMonitorStartup(
            IWin32TaskScheduler taskScheduler,
            IDeemPolicyStore policyStore,
            IDeemHealthMonitorCoordinator monitorCoordinator,
            ILogger<DeemHealthMonitorStartup> logger)
            : base(taskScheduler)
        {
            this.policyStore = policyStore;
            this.monitorCoordinator = monitorCoordinator;
            this.logger = logger;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext == null)
            {
                return;
            }

            switch (agentContext.Event)
            {
                case Win32AgentEvent.Initialize_StartupDelayed:
                    // The monitor is only started for enrolled devices.
                    if (!agentContext.Enrolled)
                    {
                        return;
                    }

                    // Prefer a pending policy over the last applied one. Only
                    // read the last applied policy when no pending one exists.
                    var pendingPolicyId = await policyStore.GetStoredPolicyIdAsync(
                        "DeemPendingPolicyId").ConfigureAwait(false);
                    var policyId = pendingPolicyId
                        ?? await policyStore.GetStoredPolicyIdAsync(
                            "LastAppliedPolicyId").ConfigureAwait(false);
                    if (!policyId.HasValue)
                    {
                        this.logger.LogDebug(
                            "No pending or last applied DEEM policy on Hub start. Health monitor not started.");
                        return;
                    }

                    this.logger.LogInformation(
                        "{PolicyState} DEEM policy {PolicyId} found on Hub start. Re-registering the DEEM health monitor.",
                        pendingPolicyId.HasValue ? "Pending" : "Last applied",
                        policyId.Value);

                    this.monitorCoordinator.EnsureMonitorStarted();
                    break;

                case Win32AgentEvent.Service_Stopping:
                    await this.monitorCoordinator.StopMonitorAsync().ConfigureAwait(false);
                    break;
            }
        }
    }
}
