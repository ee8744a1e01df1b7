/*
 * Flushes pending deployment statuses through the status reporter when the agent reports a delayed
 * startup, a session logoff or a machine session unlock. The base class, built with the task
 * scheduler, delivers agent events to OnWin32AgentEventAsync. Other events and a null context are
 * ignored.
 */
namespace EvviNo.Hub.Win32Agent.DSM.StatusFlusher
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Utilities;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.DeviceManagementResources.ResourceStatus;

    public class DeploymentStatusFlusher : Win32AgentEventSubscriberBase
    {
        private readonly IDeploymentStatusReporter deploymentStatusReporter;
        private readonly ILogger<DeploymentStatusFlusher> logger;
      
        public DeploymentStatusFlusher(
              IWin32TaskScheduler taskScheduler,
          IDeploymentStatusReporter deploymentStatusReporter,
          ILogger<DeploymentStatusFlusher> logger)
          : base(taskScheduler)
        {
            this.deploymentStatusReporter = deploymentStatusReporter;
            this.logger = logger;
        }

        protected async override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext == null)
            {
                return;
            }

            switch (agentContext.Event)
            {
                case Win32AgentEvent.Initialize_StartupDelayed:
                case Win32AgentEvent.SessionChange_Logoff:
                case Win32AgentEvent.MachineSessionUnlocked:
                    // A failed flush is logged and swallowed so the event handler completes. The
                    // next qualifying event flushes again.
                    try
                    {
                        this.logger.LogInformation(
                            "[Deployment Status Flusher] Flushing pending deployment statuses for event {TriggerEvent}.",
                            agentContext.Event);
                        await this.deploymentStatusReporter.FlushPendingStatusAsync().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(
                            ex, 
                            "[Deployment Status Flusher] Failed to flush pending deployment statuses for event {TriggerEvent}.", 
                            agentContext.Event);
                    }

                    break;
                default:
                    break;
            }
        }
    }
}
