/*
 * Reacts to agent lifecycle events by driving the Hub UI. On installation or upgrade it installs
 * the UI, requests the user UUID, sets the PEO viewed flag for the current user and then launches
 * the Hub, in that order. On deregistration it suspends the Hub's auto-launch, and any other event
 * is ignored. An exception from any step is logged with the event and swallowed, so the later
 * steps are skipped and the caller sees no failure.
 */
namespace VELVEREN.Win32.Utilities.UserInterface
{
    using Microsoft.Extensions.Logging;

    using System;
    using System.Threading.Tasks;

    using EvviNo.Hub.Win32Agent.Business.Utilities;

    /// <summary>
    /// Define a startup implementation for UI provisioning.
    /// </summary>
    public class UiInitializationHandlerStartup : Win32AgentEventSubscriberBase
    {
        private readonly IInitializeUserInterface uiInitializationHandler;
        private readonly IAutoLaunchHubHandler autoLaunchHubHandler;
        private readonly SetFlagsOnTsStartup.ISetFlagsOnTsStartup setFlagsOnTsStartup;
        private readonly UserInfo.IUserProvider userProvider;
        private readonly ILogger<UiInitializationHandlerStartup> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiInitializationHandlerStartup"/> class.
        /// </summary>
        /// <param name="uiInitializationHandler">The ui initialization handler.</param>
        /// <param name="taskScheduler">The task scheduler.</param>
        /// <param name="autoLaunchHubHandler">The auto startup launch Hub handler.</param>
        /// <param name="setFlagsOnTsStartup">The set flags on TS startup.</param>
        /// <param name="userProvider">The user provider.</param>
        /// <param name="logger">The logger.</param>
        public UiInitializationHandlerStartup(
            IInitializeUserInterface uiInitializationHandler,
            IWin32TaskScheduler taskScheduler,
            IAutoLaunchHubHandler autoLaunchHubHandler,
            SetFlagsOnTsStartup.ISetFlagsOnTsStartup setFlagsOnTsStartup,
            UserInfo.IUserProvider userProvider,
            ILogger<UiInitializationHandlerStartup> logger)
          : base(taskScheduler)
        {
            // The task scheduler goes only to the base class; the other dependencies are kept for
            // the event handler.
            this.uiInitializationHandler = uiInitializationHandler;
            this.autoLaunchHubHandler = autoLaunchHubHandler;
            this.setFlagsOnTsStartup = setFlagsOnTsStartup;
            this.userProvider = userProvider;
            this.logger = logger;
        }

        /// <inheritdoc />
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {
                switch (agentContext.Event)
                {
                    // A fresh installation and an upgrade share this branch and run the same four
                    // awaited steps one after another.
                    case Win32AgentEvent.Installation:
                    case Win32AgentEvent.Upgrading:
                        await this.uiInitializationHandler.InstallHubUiAsync().ConfigureAwait(false);

                        // The returned UUID is not stored or passed on; the call is awaited before
                        // the flag is set.
                        await this.userProvider.GetUserUuidAsync().ConfigureAwait(false);

                        await this.setFlagsOnTsStartup.SetPeoViewedFlagForCurrentUserAfterUpgradeAsync()
                                .ConfigureAwait(false);

                        // The second argument is true only for Upgrading, so an upgrade and a
                        // fresh installation launch the Hub differently; the first argument is
                        // always false here.
                        await this.autoLaunchHubHandler.LaunchHubAsync(
                                    false,
                                    agentContext.Event == Win32AgentEvent.Upgrading).ConfigureAwait(false);
                        break;

                    case Win32AgentEvent.Deregister:
                        // Deregistration only suspends auto-launch; nothing installed in the
                        // branch above is removed here.
                        await this.autoLaunchHubHandler.SuspendLaunchHubAsync().ConfigureAwait(false);
                        break;
                }
            }
            catch (Exception exception)
            {
                // Catching every exception keeps a failed step from faulting the event dispatch.
                // For example, if InstallHubUiAsync throws during an upgrade, the Hub is neither
                // flagged nor launched, and only this log entry records it.
                this.logger.LogError(exception, "Error handling agent context event: {event}", agentContext.Event);
            }
        }
    }
}
