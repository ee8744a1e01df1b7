/*
 * A view model that shows device, user, support-contact, sync and logging details taken from
 * IAppSettings and the hub connection, and exposes commands that message the hub, open mail or
 * phone links, or navigate to other pages. SetAccountsData is the central refresh: it runs on
 * navigation to the page and whenever an InvokeAppSyncEvent or AccountDetailUpdatedEvent arrives
 * through the messenger. It fills several property groups in parallel, then sets version and
 * staging state, then the conditional-access info bar. Setters hand their work to the UI
 * dispatcher, and each setter that feeds a derived display string also raises change notification
 * for that string. Dispose removes the three message handlers that RegisterEvents adds.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using Serilog.Events;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Support
{
    public class AccountsPageViewModel : ObservableObject, INavigationAware, IDisposable
    {
        /// <summary>
        /// Each hand-written setter in this class runs SetProperty inside UiDispatcher.SafeAction,
        /// so the thread-pool work started by SetAccountsData still sends its property changes
        /// through the dispatcher.
        /// </summary>
        public string AccountType
        {
            get => accountType;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref accountType, value);
                });
            }
        }
        /// <summary>
        /// Enrolled reads this flag, so the setter raises Enrolled as well; otherwise the enrolled
        /// text would keep showing the non-staging wording.
        /// </summary>
        public bool IsStagingUser
        {
            get => isStagingUser;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isStagingUser, value);
                    OnPropertyChanged(nameof(Enrolled));
                });
            }
        }
        public string AvatarImage
        {
            get => avatarImage;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.avatarImage, value);
                });
            }
        }
        public string AwServerConnected
        {
            get => awServerConnected;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.awServerConnected, value);
                });
            }
        }

        /// <summary>
        /// Filled when GetLoggingLevel completes and changed by ChangeLoggingLevelCommand after the
        /// new level has been stored.
        /// </summary>
        public LogEventLevel LogEventLevel
        {
            get => logEventLevel;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.logEventLevel, value);
                });
            }
        }

        /// <summary>
        /// Set to true by SyncClicked and back to false by SetHubSyncStatusData after it reads the
        /// last sync time, or by SyncClicked if the sync request throws.
        /// </summary>
        public bool SyncInProgress
        {
            get => syncInProgress;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.syncInProgress, value);
                });
            }
        }
        private ILauncherService LauncherService { get; }
        private ILocalSettingsService LocalSettingService { get; }
        /// <summary>
        /// Holds a resource key such as "SyncInProgress", not display text; the LastSyncStatus
        /// getter localizes it on every read.
        /// </summary>
        private string lastSyncStatus = string.Empty;
        public AsyncRelayCommand<string> ChangeLoggingLevelCommand { get; set; }
        public RelayCommand CollectLogsCommand { get; set; }
        public RelayCommand HubStatusCommand { get; set; }
        public RelayCommand SendHubLogsCommand { get; set; }
        public RelayCommand SendAdditionalLogsCommand { get; set; }
        public RelayCommand EmailHubLogsCommand { get; set; }
        public RelayCommand SyncCommand { get; set; }
        public RelayCommand InfoBarClosedCommand { get; set; }
        public AsyncRelayCommand RetryCommand { get; set; }
        /// <summary>
        /// Compliant and IsCompliant are both computed from this value, so the setter raises both,
        /// or the page would show stale compliance text.
        /// </summary>
        public string ComplianceStatus
        {
            get => complianceStatus;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref complianceStatus, value);
                    OnPropertyChanged(nameof(IsCompliant));
                    OnPropertyChanged(nameof(Compliant));
                });
            }
        }

        /// <summary>
        /// The switch is an exact, case-sensitive match on four status strings; null or any other
        /// value, including a different casing, gives the CannotBeDetermined text.
        /// </summary>
        public string Compliant
        {
            get
            {
                switch (ComplianceStatus)
                {
                    case "No-compliance-set":
                        return this.ResourceLoader.GetLocalizedString("No-compliance-set");
                    case "Non-compliant":
                        return this.ResourceLoader.GetLocalizedString("Non-compliant");
                    case "Pending":
                        return this.ResourceLoader.GetLocalizedString("Pending");
                    case "Compliant":
                        return this.ResourceLoader.GetLocalizedString("Compliant");
                    default:
                        return this.ResourceLoader.GetLocalizedString("CannotBeDetermined");
                }
            }
        }

        public string DeviceName
        {
            get => deviceName;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref deviceName, value);
                });
            }
        }

        public RelayCommand EmailSupportCommand { get; set; }

        public string Encrypted
        {
            get => encryptedStatus;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref encryptedStatus, value);
                });
            }
        }

        /// <summary>
        /// Gives one of three texts: unenrolled, enrolled, or the staging text when the device is
        /// enrolled and IsStagingUser is true. An unenrolled staging user still sees the unenrolled
        /// text.
        /// </summary>
        public string Enrolled
        {
            get
            {
                if (IsEnrolled)
                {
                    return ResourceLoader.GetLocalizedString(this.IsStagingUser ? "Staging/Text" : "AccountPageEnrolled/Text");
                }

                return ResourceLoader.GetLocalizedString("AccountPageUnEnrolled/Text");
            }
        }

        /// <summary>
        /// Setting the time also raises LastSyncTimeValue, the formatted string the page binds to.
        /// </summary>
        public DateTime? LastSyncTime
        {
            get => lastSyncTime;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref lastSyncTime, value);
                    OnPropertyChanged(nameof(LastSyncTimeValue));
                });
            }
        }

        /// <summary>
        /// Null and DateTime.MinValue both give an empty string, so a default DateTime read from
        /// the hub hides the line. Any other value is the localized prefix, a space, then the time
        /// in the current culture's general "G" format.
        /// </summary>
        public string LastSyncTimeValue
        {
            get
            {
                try
                {
                    return (lastSyncTime != null && lastSyncTime != DateTime.MinValue) ? $"{ResourceLoader.GetLocalizedString("LastSync/Text")} {lastSyncTime.Value.ToString("G")}" : string.Empty;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, nameof(LastSyncTimeValue));
                    return string.Empty;
                }
            }
        }

        public string EnrolledServer
        {
            get => enrolledServer;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.enrolledServer, value);
                });
            }
        }

        public bool ConditionalAccessSync
        {
            get => conditionalAccessSync;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref conditionalAccessSync, value);
                });
            }
        }

        public string ConditionalAccessMessage
        {
            get => conditionalAccessMessage;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref conditionalAccessMessage, value);
                });
            }
        }

        public Boolean ShowConditionalAccess
        {
            get => showConditionalAccess;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref showConditionalAccess, value);
                });
            }
        }

        /// <summary>
        /// False for null, empty, or the one placeholder-looking address listed in the check;
        /// SupportEmail's setter raises this property so the email option updates with it.
        /// </summary>
        public bool HasEmail
        {
            get
            {
                return !string.IsNullOrEmpty(SupportEmail) && SupportEmail != "noreply@company.com";
            }
        }

        /// <summary>
        /// Works like HasEmail: false for null, empty or the single number listed in the check, and
        /// raised again by the PhoneNumber setter.
        /// </summary>
        public bool HasPhoneNumber
        {
            get
            {
                return !string.IsNullOrEmpty(PhoneNumber) && PhoneNumber != "888-888-8888";
            }
        }

        /// <summary>
        /// Unlike Compliant, this comparison ignores case, so "compliant" makes IsCompliant true
        /// while Compliant shows the CannotBeDetermined text.
        /// </summary>
        public bool IsCompliant
        {
            get
            {
                return "Compliant".Equals(ComplianceStatus, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Raises Enrolled too, because that text depends on this flag.
        /// </summary>
        public bool IsEnrolled
        {
            get => isEnrolled;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isEnrolled, value);
                    OnPropertyChanged(nameof(Enrolled));
                });
            }
        }

        /// <summary>
        /// The getter looks up the stored key with string.Empty as the second argument and returns
        /// an empty string if the lookup throws, so a bad key shows nothing instead of failing the
        /// binding.
        /// </summary>
        public string LastSyncStatus
        {
            get {
                try
                {
                    return this.ResourceLoader.GetLocalizedString(lastSyncStatus, string.Empty);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, nameof(LastSyncStatus));
                    return string.Empty;
                }
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref lastSyncStatus, value);
                });
            }
        }

        public string LocationGroup
        {
            get => locationGroup;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref locationGroup, value);
                });
            }
        }

        public string NetworkConnected
        {
            get => networkConnected;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref networkConnected, value);
                });
            }
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref phoneNumber, value);
                    OnPropertyChanged(nameof(HasPhoneNumber));
                });
            }
        }

        public string HubLogsTooltipText
        {
            get
            {
                return ResourceLoader.GetLocalizedString("SendHubLogsTooltip/Text");
            }
        }

        public string AdditionalLogsTooltipText
        {
            get
            {
                return ResourceLoader.GetLocalizedString("SendAdditionalLogsTooltip/Text");
            }
        }

        public RelayCommand PhoneNumberCommand { get; set; }

        public RelayCommand PrivacyCommand { get; set; }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref serialNumber, value);
                });
            }
        }

        public string SupportEmail
        {
            get => supportEmail;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref supportEmail, value);
                    OnPropertyChanged(nameof(HasEmail));
                });
            }
        }

        public string UserEmail
        {
            get => userEmail;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref userEmail, value);
                });
            }
        }

        public string UserName
        {
            get => username;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref username, value);
                });
            }
        }

        public string Version
        {
            get => version;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref version, value);
                });
            }
        }
        private IAppSettings AppSettings { get; }
        /// <summary>
        /// The same messenger is used to register the handlers, to unregister them in Dispose, and
        /// to send LoggingLevelEvent.
        /// </summary>
        private IMessenger Messenger { get; set; }
        private IHubClientPlatformCommunicationOperations HubClientCommOperations { get; }
        private IHubConfigurationsService HubConfigurationsService { get; }
        private ILogger<AccountsPageViewModel> logger { get; }
        private IPackageInfo PackageInfo { get; }
        private IResourceLoader ResourceLoader { get; }
        private IUIDispatcher UiDispatcher { get; }
        private IConnectionStatusService ConnectionStatusService { get; }
        /// <summary>
        /// Makes Dispose(bool) run its unregister step only once, however often Dispose is called.
        /// </summary>
        private bool disposedValue;
        private string accountType;
        private bool isStagingUser;
        private string avatarImage;
        private string awServerConnected;
        private string complianceStatus;
        private string deviceName;
        private string encryptedStatus;
        private string enrolledServer;
        private bool isEnrolled;
        private DateTime? lastSyncTime;
        private bool conditionalAccessSync;
        private Boolean showConditionalAccess;
        private string conditionalAccessMessage;
        private string locationGroup;
        private string networkConnected;
        private string phoneNumber;
        private string serialNumber;
        private string supportEmail;
        private string userEmail;
        private string username;
        private string version;
        private LogEventLevel logEventLevel;
        private bool syncInProgress;

        /// <summary>
        /// The commands are created before RegisterEvents, so they exist before any message can
        /// reach a handler. The network text is set once from the current connection state.
        /// GetLoggingLevel's task is not awaited, so the constructor returns before LogEventLevel
        /// is filled, and any exception is logged inside that method.
        /// </summary>
        public AccountsPageViewModel(
            ILogger<AccountsPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IAppSettings appSettings,
            IResourceLoader resourceLoader,
            IMessenger messenger,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations,
            IHubConfigurationsService hubConfigurationsService,
            IPackageInfo packageInfo,
            ILauncherService launcherService,
            ILocalSettingsService localSettingService,
            IConnectionStatusService connectionStatusService)
        {
            this.logger = logger;
            this.UiDispatcher = uiDispatcher;
            this.AppSettings = appSettings;
            this.ResourceLoader = resourceLoader;
            this.Messenger = messenger;
            this.HubClientCommOperations = hubClientPlatformCommunicationOperations;
            this.HubConfigurationsService = hubConfigurationsService;
            this.PackageInfo = packageInfo;
            this.LauncherService = launcherService;
            LocalSettingService = localSettingService;
            this.ConnectionStatusService = connectionStatusService;
            EmailSupportCommand = new RelayCommand(EmailSupportClicked);
            CollectLogsCommand = new RelayCommand(CollectLogsClicked);
            PrivacyCommand = new RelayCommand(PrivacyClicked);
            PhoneNumberCommand = new RelayCommand(PhoneNumberClicked);
            HubStatusCommand = new RelayCommand(HubStatusClicked);
            SendHubLogsCommand = new RelayCommand(SendHubLogsClickedAsync);
            SendAdditionalLogsCommand = new RelayCommand(SendAdditionalLogsClickedAsync);
            EmailHubLogsCommand = new RelayCommand(EmailHubLogsClickedAsync);
            SyncCommand = new RelayCommand(SyncClicked);
            ChangeLoggingLevelCommand = new AsyncRelayCommand<string>(ChangeLoggingLevelClicked);
            RetryCommand = new AsyncRelayCommand(RetrySyncGoogleEVData);
            InfoBarClosedCommand = new RelayCommand(CloseInfoBar);
            // Registers this instance with the messenger; Dispose must unregister the same three
            // message types, or the messenger keeps sending to a disposed view model.
            this.RegisterEvents();
            this.SetNetworkStatus(ConnectionStatusService.IsConnectedToInternet());
            GetLoggingLevel();
        }

        /// <summary>
        /// The two sync-related handlers are async lambdas that catch and log their own exceptions,
        /// because nothing awaits them. The network handler runs synchronously.
        /// </summary>
        private void RegisterEvents()
        {
            Messenger.Register<AccountsPageViewModel, InvokeAppSyncEvent>(this, async (obj, sync_status) =>
            {
                try
                {
                    // The message value is stored as the status resource key before the refresh,
                    // so the page shows the new status even if SetAccountsData fails later.
                    LastSyncStatus = sync_status.Value;
                    await SetAccountsData().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "AccountsPageViewModel");
                }
            });

            Messenger.Register<AccountsPageViewModel, AccountDetailUpdatedEvent>(this, async (obj, accountUpdateEvent) =>
            {
                try
                {
                    await SetAccountsData().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to update accounts data after AccountDetailUpdatedEvent.");
                }

            });
            Messenger.Register<AccountsPageViewModel, NetworkStatusChangedEvent>(this, (obj, networkEvent) =>
            {
                try
                {
                    // Only InternetAccess counts as connected; any other NetworkAccessStatus value
                    // shows the not-connected text.
                    SetNetworkStatus(networkEvent.Value == NetworkAccessStatus.InternetAccess);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to update network status after NetworkStatusChangedEvent.");
                }
            });
        }

        /// <summary>
        /// The four setup steps read different parts of AppSettings and write different properties,
        /// so they can run at once on the thread pool. WhenAll waits for all four before version
        /// and staging are set. The conditional-access step runs last because it reads
        /// DeviceDetailData.DeviceFriendlyName.
        /// </summary>
        internal async Task SetAccountsData()
        {
            await Task.WhenAll(
            Task.Run(() =>
            {
                SetDeviceDetailsData();
            }),
            Task.Run(() =>
            {
                SetSupportData();
            }),
            Task.Run(() =>
            {
                SetUserData();
            }),
            Task.Run(async () =>
            {
                await SetHubSyncStatusData().ConfigureAwait(false);
            })
            ).ConfigureAwait(false);
            // Runs after the parallel group, but reads only PackageInfo, so its place in the order
            // is not required by any data it uses.
            SetVersion();
            // Setting IsStagingUser also refreshes Enrolled, so the staging text is picked up here.
            SetStagingInfo();
            // Does nothing unless the app was launched from a toast; see SyncGoogleEVData.
            await SyncGoogleEVData().ConfigureAwait(false);
        }

        internal void SetVersion()
        {
            if (System.Version.TryParse(PackageInfo.ApplicationVersion, out System.Version ver))
            {
                int major = ver.Major;
                int minor = ver.Minor;
                int build = ver.Build < 1 ? 0 : ver.Build;
                int revision = ver.Revision < 1 ? 0 : ver.Revision;
                Version = $"{major}.{minor}.{build}.{revision}";
            }
            else
                Version = PackageInfo.ApplicationVersion;
        }

        /// <summary>
        /// Shows the info bar only on a toast launch; any other LaunchSource returns at once.
        /// RetryCommand calls the retry method directly and skips this check.
        /// </summary>
        private async Task SyncGoogleEVData()
        {
            try
            {
                if (AppSettings.LaunchSource != LaunchSource.Toast)
                    return;

                await RetrySyncGoogleEVData().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(SyncGoogleEVData));
            }
        }

        /// <summary>
        /// A status already cached in AppSettings is used before the hub is asked, and a status
        /// from the hub is saved back to AppSettings, so later refreshes reuse it until
        /// CloseInfoBar clears it. A null status leaves the info bar as it was.
        /// </summary>
        private async Task RetrySyncGoogleEVData()
        {
            try
            {
                var conditionalAccessStatus = this.AppSettings.ConditionalAccessStatus ?? await this.HubClientCommOperations.SendMessageAsync<EvviNo.Hub.HubApi.ConditionalAccess>().ConfigureAwait(false);

                if(conditionalAccessStatus != null)
                {
                    this.AppSettings.ConditionalAccessStatus = conditionalAccessStatus;

                    this.ShowConditionalAccess = true;
                    this.ConditionalAccessSync = conditionalAccessStatus.SyncGoogle;

                    var deviceName = this.AppSettings.DeviceDetailData.DeviceFriendlyName;
                    // An empty friendly name falls back to the literal "Device" so the message
                    // never starts with a bare space.
                    deviceName = string.IsNullOrEmpty(deviceName) ? "Device" : deviceName;

                    this.ConditionalAccessMessage = conditionalAccessStatus.SyncGoogle
                        ? deviceName + " " + this.ResourceLoader.GetLocalizedString("GoogleSyncSuccess")
                        : deviceName + " " + this.ResourceLoader.GetLocalizedString("GoogleSyncFailure");

                    this.logger.LogInformation("Google conditional access {Status}", conditionalAccessStatus.SyncGoogle);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(SyncGoogleEVData));
            }
        }

        /// <summary>
        /// Resetting LaunchSource stops SyncGoogleEVData from reopening the bar on the next
        /// refresh. Clearing the cached status makes the next retry ask the hub again.
        /// </summary>
        private void CloseInfoBar()
        {
            this.AppSettings.LaunchSource = LaunchSource.None;
            this.AppSettings.ConditionalAccessStatus = null;
            this.ShowConditionalAccess = false;
        }

        /// <summary>
        /// Standard dispose pattern; only the disposing path unregisters, since message handlers
        /// are managed state.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.Messenger.Unregister<InvokeAppSyncEvent>(this);
                    this.Messenger.Unregister<AccountDetailUpdatedEvent>(this);
                    this.Messenger.Unregister<NetworkStatusChangedEvent>(this);
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive, and a parameter that does not parse does nothing.
        /// On success the level is saved locally first and then to the hub configuration. The bound
        /// property and the LoggingLevelEvent follow only after the hub write completes, so an
        /// exception from the hub leaves the local value saved but the page and listeners
        /// unchanged.
        /// </summary>
        private async Task ChangeLoggingLevelClicked(string parameter)
        {
            if (Enum.TryParse(parameter, out LogEventLevel loggingLevel))
            {
                this.LocalSettingService.SetValue("loggingLevel", loggingLevel.ToString());
                await this.HubConfigurationsService.SetConfigurationData<string>("loggingLevel", loggingLevel.ToString()).ConfigureAwait(false);
                LogEventLevel = loggingLevel;
                Messenger.Send(new LoggingLevelEvent());
            }
        }

        /// <summary>
        /// A missing, null or unparsable stored value falls back to Debug. An exception leaves
        /// LogEventLevel at its default.
        /// </summary>
        private async Task GetLoggingLevel()
        {
            try
            {
                var loggingLevel = await this.HubConfigurationsService.GetConfigurationData<string>("loggingLevel").ConfigureAwait(false);
                this.LogEventLevel = Enum.TryParse(loggingLevel, out LogEventLevel level) ? level : LogEventLevel.Debug;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetLoggingLevel));
            }
        }

        /// <summary>
        /// This is async void. An exception from PublishEventAsync is caught and logged here.
        /// </summary>
        private async void CollectLogsClicked()
        {
            try
            {
                bool result = await HubClientCommOperations.PublishEventAsync("Evteto.Hub.CollectLogs");
                // Critical is the highest Serilog level, so this entry is written at any
                // configured minimum level except when logging is off.
                logger.LogCritical("{event} event triggered. Result : {result}", "Evteto.Hub.CollectLogs", result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(CollectLogsClicked));
            }
        }

        /// <summary>
        /// Navigates through the HubExperiences page entry; no page data is passed.
        /// </summary>
        private void HubStatusClicked()
        {
            HubExperiences.HubStatusPage.Navigate();
        }

        /// <summary>
        /// Like the other log commands, this is async void behind a RelayCommand, so the local
        /// try/catch is the only place its exceptions are handled.
        /// </summary>
        private async void SendHubLogsClickedAsync()
        {
            try
            {
                bool result = await HubClientCommOperations.PublishEventAsync("LORDADEX.Hub.SendHubLogs").ConfigureAwait(false);
                logger.LogCritical("{event} event triggered. Result : {result}", "LORDADEX.Hub.SendHubLogs", result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SendHubLogsClickedAsync));
            }
        }

        /// <summary>
        /// Same flow as SendHubLogsClickedAsync, publishing a different hub event name.
        /// </summary>
        private async void SendAdditionalLogsClickedAsync()
        {
            try
            {
                bool result = await HubClientCommOperations.PublishEventAsync("LORDADEX.Hub.SendAdditionalLogs").ConfigureAwait(false);
                logger.LogCritical("{event} event triggered. Result : {result}", "LORDADEX.Hub.SendAdditionalLogs", result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SendAdditionalLogsClickedAsync));
            }
        }

        /// <summary>
        /// Same flow again; the log template names the action instead of passing the event name as
        /// a parameter.
        /// </summary>
        private async void EmailHubLogsClickedAsync()
        {
            try
            {
                bool result = await HubClientCommOperations.PublishEventAsync("LORDADEX.Hub.EmailLogs").ConfigureAwait(false);
                logger.LogCritical("Email hub logs event triggered. Result : {Result}", result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(EmailHubLogsClickedAsync));
            }
        }

        /// <summary>
        /// SyncInProgress is cleared only when SetHubSyncStatusData succeeds, typically after an
        /// InvokeAppSyncEvent arrives. If the request throws, the flag is cleared and the previous
        /// status is restored.
        /// </summary>
        private async void SyncClicked()
        {
            // Captured before LastSyncStatus is overwritten, so the catch can restore the status
            // that was shown before the click.
            var previousStatus = lastSyncStatus;
            try
            {
                SyncInProgress = true;
                LastSyncStatus = "SyncInProgress";
                // The returned bool is only logged; it does not change SyncInProgress or
                // LastSyncStatus.
                bool result = await HubClientCommOperations.SendMessageAsync<bool, bool>("Evteto.Hub.InitiateSync", true).ConfigureAwait(false);
                logger.LogCritical("{event} request triggered. Result : {result}", "Evteto.Hub.InitiateSync", result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SyncClicked));
                SyncInProgress = false;
                LastSyncStatus = previousStatus;
            }
        }

        /// <summary>
        /// The Uri constructor throws if SupportEmail makes the mailto string malformed, and that
        /// is caught here. LaunchUriAsync's task is not awaited, so only exceptions thrown before
        /// it returns reach this catch.
        /// </summary>
        private void EmailSupportClicked()
        {
            try
            {
                var uri = new Uri("mailto:" + this.SupportEmail);
                this.LauncherService.LaunchUriAsync(uri);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(EmailSupportClicked));
            }
        }

        /// <summary>
        /// Same handling as EmailSupportClicked, building a tel: URI from PhoneNumber.
        /// </summary>
        private void PhoneNumberClicked()
        {
            try
            {
                var uri = new Uri("tel:" + this.PhoneNumber);
                this.LauncherService.LaunchUriAsync(uri);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(PhoneNumberClicked));
            }
        }

        private void PrivacyClicked()
        {
            HubExperiences.GdprPage.Navigate();
        }

        /// <summary>
        /// Also refreshes the network text, so every SetAccountsData run re-checks connectivity.
        /// When DeviceDetailData is null, the device properties keep their previous values.
        /// </summary>
        private void SetDeviceDetailsData()
        {
            bool networkConnected = ConnectionStatusService.IsConnectedToInternet();
            this.SetNetworkStatus(networkConnected);

            if (this.AppSettings.DeviceDetailData != null)
            {
                this.DeviceName = this.AppSettings.DeviceDetailData.Name;
                this.IsEnrolled = this.AppSettings.DeviceDetailData.IsEnrolled;
                this.ComplianceStatus = this.AppSettings.DeviceDetailData.ComplianceStatus;
                // The boolean flags become localized text here, so the page binds to display
                // strings rather than to bool values.
                this.AwServerConnected = this.AppSettings.DeviceDetailData.IsAwserverConnected ? ResourceLoader.GetLocalizedString("AccountPageConnected/Text") : ResourceLoader.GetLocalizedString("AccountPageNotConnected/Text");
                this.EnrolledServer = this.AppSettings.DeviceDetailData.EnrolledServer;
                this.Encrypted = this.AppSettings.DeviceDetailData.IsEncrypted ? ResourceLoader.GetLocalizedString("AccountPageEncrypted/Text") : ResourceLoader.GetLocalizedString("AccountPageUnEncrypted/Text");
                this.SerialNumber = this.AppSettings.DeviceDetailData.SerialNumber;
            }
        }

        /// <summary>
        /// A null SupportData keeps the previous contact values. The setters also raise
        /// HasPhoneNumber and HasEmail.
        /// </summary>
        private void SetSupportData()
        {
            if (this.AppSettings.SupportData != null)
            {
                this.PhoneNumber = this.AppSettings.SupportData.SupportPhone;
                this.SupportEmail = this.AppSettings.SupportData.SupportEmail;
            }
        }

        /// <summary>
        /// The display name is first and last name joined by a space. If both are null or empty the
        /// result is a single space, which counts as whitespace, so UserName is used instead; "Ann"
        /// with a null last name gives "Ann " and is kept. An empty Avatar keeps the previous image
        /// instead of clearing it.
        /// </summary>
        private void SetUserData()
        {
            if (this.AppSettings.UserData != null)
            {
                var displayName = this.AppSettings.UserData.FirstName + " " + this.AppSettings.UserData.LastName;
                this.UserName = string.IsNullOrWhiteSpace(displayName) ? this.AppSettings.UserData.UserName : displayName;
                this.UserEmail = this.AppSettings.UserData.Email;
                this.AccountType = this.AppSettings.UserData.AccountType;
                this.LocationGroup = this.AppSettings.UserData.LocationGroupId;
                if (!string.IsNullOrEmpty(this.AppSettings.UserData.Avatar))
                {
                    this.AvatarImage = this.AppSettings.UserData.Avatar;
                }
            }
        }

        private void SetStagingInfo()
        {
            this.IsStagingUser = this.AppSettings.IsStagingUser;
        }

        /// <summary>
        /// The hub value is read as a non-nullable DateTime and wrapped, so LastSyncTime is never
        /// null after a successful read; a default value of MinValue is hidden by
        /// LastSyncTimeValue. On an exception neither LastSyncTime nor SyncInProgress changes.
        /// </summary>
        private async Task SetHubSyncStatusData()
        {
            try
            {
                var lastSyncTimeData = await this.HubClientCommOperations.GetDataAsync<DateTime>("HubConfigurations", "last_sync_datetime").ConfigureAwait(false);
                this.LastSyncTime = new DateTime?(lastSyncTimeData);
                this.SyncInProgress = false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SetHubSyncStatusData));
            }
        }

        /// <summary>
        /// Shares the connected and not-connected resource keys with the server connection text in
        /// SetDeviceDetailsData.
        /// </summary>
        private void SetNetworkStatus(bool isInternetConnected)
        {
            NetworkConnected = isInternetConnected ? ResourceLoader.GetLocalizedString("AccountPageConnected/Text") : ResourceLoader.GetLocalizedString("AccountPageNotConnected/Text");
        }

        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization, as in the standard IDisposable
        /// pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each navigation to the page runs a full refresh. This method is async void, so
        /// SetAccountsData's exceptions are not caught here; its own steps catch and log most of
        /// their failures.
        /// </summary>
        public async void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            await SetAccountsData().ConfigureAwait(false);
        }

        public void HandleNavigatingFrom(NavigatingFromEventArgs e)
        {
        }
    }
}
