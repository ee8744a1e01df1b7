/*
 * Starts update checking once the agent reports a registered module, reacting to agent events
 * delivered through the base subscriber. The constructor rejects null dependencies. The event
 * handler ignores every other event kind, then awaits the start of update checks with the
 * scheduler's cancellation token and logs any exception rather than rethrowing it.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.UpdateManager
{
    public class UpdateManagerStartup : Win32AgentEventSubscriberBase
    {
        private readonly IWin32TaskScheduler taskScheduler;
        private readonly IUpdateManager updateManager;
        private readonly ILogger<UpdateManagerStartup> logger;

        /// <summary>
        /// The same scheduler is handed to the base class and kept here, because the start call
        /// needs both the scheduler and its cancellation token.
        /// </summary>
        public UpdateManagerStartup(IUpdateManager updateManager, IWin32TaskScheduler taskScheduler, ILogger<UpdateManagerStartup> logger)
            : base(taskScheduler)
        {
            this.updateManager = updateManager ?? throw new ArgumentNullException(nameof(updateManager));
            this.taskScheduler = taskScheduler ?? throw new ArgumentNullException(nameof(taskScheduler));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            this.logger.LogInformation("UpdateManagerStartup instantiated.");
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext.Event != Win32AgentEvent.ModuleRegistered)
            {
                // We only care about the event when the Hub module has been registered.
                return;
            }

            this.logger.LogInformation("Starting UpdateManager.");

            try
            {
                // event is await so that we log exceptions occurring during the initroutine.
                await updateManager.StartCheckForUpdatesAsync(this.taskScheduler, this.taskScheduler.Cancellation).ConfigureAwait(false);
            }
            catch(Exception e)
            {
                // The exception is swallowed after logging, so a failed start does not propagate
                // out of the event handler.
                logger.LogError(e, "Exception");
            }
        }
    }
}
