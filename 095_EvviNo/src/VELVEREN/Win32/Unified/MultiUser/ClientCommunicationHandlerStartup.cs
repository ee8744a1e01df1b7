/*
 * Starts the hub communication handler when the agent raises its post-uninstallation event and
 * ignores every other event. The handler receives the scheduler's cancellation token, so it stops
 * together with the scheduler.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace VELVEREN.Win32.Unified.MultiUser
{
    public class ClientCommunicationHandlerStartup : Win32AgentEventSubscriberBase
    {
        private readonly IHandleCommunication handleCommunication;
        private readonly ILogger<ClientCommunicationHandlerStartup> logger;

        public ClientCommunicationHandlerStartup(IHandleCommunication handleCommunication, IWin32TaskScheduler taskScheduler,
                                                 ILogger<ClientCommunicationHandlerStartup> logger)
            : base(taskScheduler)
        {
            this.handleCommunication = handleCommunication;
            this.logger = logger;
        }

        /// <summary>
        /// Start failures are logged and not rethrown, so a failed hub start does not escape the
        /// event handler. The completion message is logged only after StartAsync returns.
        /// </summary>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext.Event == Win32AgentEvent.Post_Uninstallation)
            {
                logger.LogInformation("Starting hub client.");
                try
                {
                    await handleCommunication.StartAsync(TaskScheduler.Cancellation).ConfigureAwait(false);

                    logger.LogInformation("hub Initialization Setup Completed.");
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Hub Initialization Failed");
                }
            }
        }
    }
}
