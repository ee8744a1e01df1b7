using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Stateless;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Migration;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.Hub.Sdk.Diagnostics;

using Trigger = EvviNo.IntelligentHub.App.Logic.Enums.Trigger;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Controls application flow and execution state.
    /// </summary>
    public class ApplicationController : IDisposable
    {
        private bool disposedValue;

        /// <summary>
        /// Gets the State machine to manage the application state.
        /// </summary>
        internal StateMachine<ApplicationState, Trigger> ApplicationStateMachine { get; } = new StateMachine<ApplicationState, Trigger>(ApplicationState.Unknown);

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationController"/> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="messenger">Messenger instance.</param>
        /// <param name="appSettings">AppSettings instance.</param>
        /// <param name="packageInfo">PackageInfo instance.</param>
        /// <param name="migrationHandlerProvider">Migation handlers provider instnace.</param>
        /// <param name="notifyAgentService">NotifyAgentService instance.</param>
        /// <param name="appUpgradeService">AppUpgradeService instance.</param>
        /// <param name="deviceStatusService">DeviceStatusService instance.</param>
        public ApplicationController(ILogger<ApplicationController> logger,
            IMessenger messenger,
            IAppSettings appSettings,
            IPackageInfo packageInfo,
            IMigrationHandlerProvider migrationHandlerProvider,
            INotifyAgentService notifyAgentService,
            IAppUpgradeService appUpgradeService,
            IDeviceStatusService deviceStatusService)
        {
            this.logger = logger;
            Messenger = messenger;
            AppSettings = appSettings;
            PackageInfo = packageInfo;
            MigrationHandlerProvider = migrationHandlerProvider;
            NotifyAgentService = notifyAgentService;
            AppUpgradeService = appUpgradeService;
            DeviceStatusService = deviceStatusService;

            // Configure App flow State machine
            ConfigureStates();

            // Handle app flow events
            ConfigureEventSubscriptions();
        }

        private IAppSettings AppSettings { get; }

        private IMessenger Messenger { get; }

        private INotifyAgentService NotifyAgentService { get; }

        private IAppUpgradeService AppUpgradeService { get; }

        private IDeviceStatusService DeviceStatusService { get; }

        private ILogger<ApplicationController> logger { get; }

        private IMigrationHandlerProvider MigrationHandlerProvider { get; }

        private IPackageInfo PackageInfo { get; }

        /// <summary>
        /// Dispose the current application controller instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Configures all app flow states.
        /// </summary>
        internal void ConfigureStates()
        {
            ConfigureUnknownState();
            ConfigureApplicationStartupState();
            ConfigureApplicationInitializedState();
            ConfigureVersionMigrateState();
            ConfigureApplicationReadyState();
        }

        /// <summary>
        /// Determines the application for starting from ApplicationStartup state.
        /// </summary>
        /// <returns>None.</returns>
        internal async Task DetermineApplicationInitialState()
        {
            Version? packageVersion = new Version(PackageInfo.ApplicationVersion!);

            // Migrate when no version has been stored yet, or when the stored version is older and
            // no completed migration is pending. Example: stored 2.2, package 2.3 and NewVersion
            // false migrates, while stored 2.3 goes straight to initialized.
            if (AppSettings.AppVersion == null || (AppSettings.AppVersion < packageVersion && !AppSettings.NewVersion))
            {
                await FireAsync(Trigger.Migrate);
            }
            else
            {
                await FireAsync(Trigger.ApplicationInitialized);
            }
        }

        /// <summary>
        /// Fires the given trigger on the state machine if that state can activate on the given trigger. Logs an informational message otherwise.
        /// </summary>
        /// <param name="trigger">Trigger to fire for the state machine.</param>
        /// <returns>True if the state was activated. False if not.</returns>
        private async Task<bool> FireAsync(Trigger trigger)
        {
            // Checking CanFire first means a trigger that is not permitted from the current state
            // is only logged instead of throwing from Stateless.
            if (ApplicationStateMachine.CanFire(trigger))
            {
                await ApplicationStateMachine.FireAsync(trigger).ConfigureAwait(false);
                return true;
            }

            logger.LogInformation("Unable to fire {trigger} from {state}", trigger.ToString(), ApplicationStateMachine.State.ToString());

            return false;
        }

        /// <summary>
        /// Handles migration during version upgrade.
        /// </summary>
        /// <returns>nothing.</returns>
        internal async Task HandleApplicationVersionMigration()
        {
            try
            {
                var migrated = true;

                // Handle migration for application version.
                var migrationHandlers = MigrationHandlerProvider.GetMigrationHandlers();
                if (migrationHandlers != null)
                {
                    foreach (var migrationHandler in migrationHandlers)
                    {
                        if (migrated)
                        {
                            migrated = await migrationHandler.Migrate();
                        }
                    }
                }

                // Settings change and Migrated fires only when migration succeeded; on failure the
                // machine stays in Migrate with nothing to move it on.
                if (migrated)
                {
                    // NewVersion is cleared first so it ends true only when this run actually
                    // raised the stored version.
                    AppSettings.NewVersion = false;
                    Version? packageVersion = new Version(PackageInfo.ApplicationVersion!);
                    if (AppSettings.AppVersion == null || (AppSettings.AppVersion < packageVersion))
                    {
                        AppSettings.AppVersion = packageVersion;
                        AppSettings.NewVersion = true;
                    }

                    // Migrated returns to ApplicationStartup, whose entry action re-evaluates the
                    // version and now takes the initialized path because the stored version
                    // matches the package.
                    await FireAsync(Trigger.Migrated);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleApplicationVersionMigration));
            }
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        /// <param name="disposing">If true object is being disposed. Otherwise object could be finalized.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls unregister only once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Messenger.Unregister<ApplicationLaunchedEvent>(this);
                    Messenger.Unregister<ApplicationActivatedEvent>(this);
                    Messenger.Unregister<StopNotifyEvent>(this);
                }

                disposedValue = true;
            }
        }

        private async Task ApplicationActivatedAsync(bool isAppUpgrading)
        {
            // The upgrade warning dialog is awaited before the start trigger, so the countdown
            // finishes before the state machine starts.
            if (isAppUpgrading)
            {
                logger.LogInformation("App is upgrading. Closing soon.");
                await AppUpgradeService.HandleAppUpgrade().ConfigureAwait(false);
            }

            logger.LogInformation("Application Activated");
            // Activation can arrive after the machine has already left Unknown; ApplicationStarted
            // is only permitted from Unknown, so later activations do nothing here.
            if (ApplicationStateMachine.CanFire(Trigger.ApplicationStarted))
            {
                await FireAsync(Trigger.ApplicationStarted);
            }
        }

        /// <summary>
        /// Launches the application.
        /// </summary>
        /// <returns>Awaitable task.</returns>
        private async Task ApplicationLaunchedAsync()
        {
            // A launch clears the out-of-box flag before the state machine starts.
            AppSettings.InOobeFlow = false;
            if (ApplicationStateMachine.CanFire(Trigger.ApplicationStarted))
            {
                await FireAsync(Trigger.ApplicationStarted);
            }
        }

        /// <summary>
        /// Configure the ApplicationInitialized State and its triggers.
        /// </summary>
        private void ConfigureApplicationInitializedState()
        {
            ApplicationStateMachine.Configure(ApplicationState.ApplicationInitialized)
                .OnEntryAsync(OnApplicationInitialized)
                .Permit(Trigger.NotifyAgent, ApplicationState.ApplicationReady);
        }

        /// <summary>
        /// Configure the ApplicationStartup State and its triggers.
        /// </summary>
        private void ConfigureApplicationStartupState()
        {
            ApplicationStateMachine.Configure(ApplicationState.ApplicationStartup)
                .OnEntryAsync(DetermineApplicationInitialState)
                .Permit(Trigger.ApplicationInitialized, ApplicationState.ApplicationInitialized)
                .Permit(Trigger.Migrate, ApplicationState.Migrate);
        }

        /// <summary>
        /// Configure the ApplicationReady State and its triggers.
        /// </summary>
        private void ConfigureApplicationReadyState()
        {
            ApplicationStateMachine.Configure(ApplicationState.ApplicationReady)
                .OnEntryAsync(NotifyAgentAppIsReady);
        }

        /// <summary>
        /// Configures Application event subscriptions to listen to various Application events.
        /// </summary>
        private void ConfigureEventSubscriptions()
        {
            // Handlers are registered against this instance so Dispose can unregister them by
            // recipient.
            Messenger.Register<ApplicationController, ApplicationLaunchedEvent>(this, async (that, appLaunchEvent) =>
            {
                await ApplicationLaunchedAsync();
            });

            Messenger.Register<ApplicationController, ApplicationActivatedEvent>(this, async (that, @event) =>
            {
                await ApplicationActivatedAsync(@event.Value);
            });

            Messenger.Register<ApplicationController, StopNotifyEvent>(this, (that, stopNotifyEvent) =>
            {
                StopNotifyAgent();
            });
        }

        /// <summary>
        /// Configure the Unknown State and its triggers.
        /// </summary>
        private void ConfigureUnknownState()
        {
            // Unknown is the initial state; ApplicationStarted is the only way out and begins the
            // Startup, Migrate or Initialized, then Ready chain.
            ApplicationStateMachine.Configure(ApplicationState.Unknown).Permit(Trigger.ApplicationStarted, ApplicationState.ApplicationStartup);
        }

        /// <summary>
        /// Configure the VersionUpgrade State and its triggers.
        /// </summary>
        private void ConfigureVersionMigrateState()
        {
            // Migrate loops back to ApplicationStartup rather than going on to ready, so the
            // version check runs again after migration.
            ApplicationStateMachine.Configure(ApplicationState.Migrate)
                .OnEntryAsync(HandleApplicationVersionMigration)
                .Permit(Trigger.Migrated, ApplicationState.ApplicationStartup);
        }

        /// <summary>
        /// Executes when a application goes to the initialized state.
        /// </summary>
        /// <returns>nothing.</returns>
        private async Task OnApplicationInitialized()
        {
            // Entering Initialized immediately moves on to Ready, which notifies the agent.
            await FireAsync(Trigger.NotifyAgent);
        }

        /// <summary>
        /// Notify Agent as App is ready.
        /// </summary>
        /// <returns>nothing.</returns>
        private async Task NotifyAgentAppIsReady()
        {
            // ApplicationReady has no outgoing transitions, so this entry action runs at most once
            // per controller.
            await NotifyAgentService.Start(false).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops notification to Agent.
        /// </summary>
        private void StopNotifyAgent()
        {
            NotifyAgentService.Stop();
        }
    }
}
