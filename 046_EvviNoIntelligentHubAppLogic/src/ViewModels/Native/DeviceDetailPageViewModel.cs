using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// Worker Vm layer of the Device Detail page
    /// </summary>
    public class DeviceDetailPageViewModel : SupportViewModelBase
    {
        private readonly IDeviceDetailsService deviceDetailsService;

        /// <summary>
        /// Holds the injected device attributes dialog service.
        /// </summary>
        private readonly IDeviceAttributesDialogService deviceAttributesDialogService;

        /// <summary>
        /// Holds the injected view recovery key dialog service.
        /// </summary>
        protected IViewRecoveryKeyDialogService viewRecoveryKeyDialogService { get; }

        /// <summary>
        /// Holds the injected device action confirmation dialog service.
        /// </summary>
        private readonly IDeviceActionConfirmationDialogService deviceActionConfirmationDialogService;
        private readonly IDeviceEulaOrchestrationService deviceEulaOrchestrationService;

        /// <summary>
        /// Instance of the selected my device tile.
        /// </summary>
        private MyDeviceTile myDevice;

        /// <summary>
        /// Instance of device detail preview visibility.
        /// </summary>
        private bool isDeviceDetailPreview;

        /// <summary>
        /// Instance of the device detail attributes.
        /// </summary>
        private DeviceDetailAttributes deviceDetailsAttributes;

        /// <summary>
        /// Device action preview state.
        /// </summary>
        private bool isDeviceActionsPreview;

        /// <summary>
        /// isDeviceActionsEnabled flag: true value indicates the device action contains at least one object and to enable View More Device Action button
        /// </summary>
        private bool isDeviceActionsEnabled;

        /// <summary>
        /// Check if the error state needs to happen
        /// </summary>
        private bool isDetailsPageErrorState; 

        /// <summary>
        /// Collection of device actions
        /// </summary>
        private ObservableCollection<DeviceActionTile> deviceActions;

        /// <summary>
        /// Device profile preview state.
        /// </summary>
        private bool isDeviceProfilesPreview;

        /// <summary>
        /// Observable Collection of Device Profile Items
        /// </summary>
        private ObservableCollection<DeviceProfileItem> deviceProfiles;

        /// <summary>
        /// Disabled message for sync button
        /// </summary>
        private string syncButtonDisabledMessage;

        /// <summary>
        /// Determines whether or not to show a message stating the profile information is unavailable.
        /// </summary>
        private bool isProfileEmptyState;

        /// <summary>
        /// Determines whether or not to show profile sync status message.
        /// </summary>
        private bool showSyncStatusMessage;

        /// <summary>
        /// Determines whether the result of device sync is success or fail. 
        /// </summary>
        private bool isSyncSuccessStatus;

        /// <summary>
        /// Status text displayed for EULA on device enrollment details screen
        /// </summary>
        private string eulaStatusText;

        /// <summary>
        /// Color associated to status text displayed for EULA enrollment on device enrollment details screen
        /// </summary>
        private string eulaStatusColor;

        /// <summary>
        /// Determines whether or not to show EULA enrollment status.
        /// </summary>
        private bool isEulaStatusVisible;

        private string currentEulaUuid;

        /// <summary>
        /// Gets the app settings.
        /// </summary>
        private IAppSettings AppSettings { get; }
        public MyDeviceTile MyDevice
        {
            get
            {
                return myDevice;
            }
            set
            {
                // Like every bindable setter here, the change goes through the UI dispatcher
                // because the loaders assign properties from background continuations after
                // ConfigureAwait(false).
                UiDispatcher.SafeAction(() => SetProperty(ref myDevice, value));
            }
        }

        public bool IsDeviceDetailPreview
        {
            get { return isDeviceDetailPreview; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isDeviceDetailPreview, value));
            }
        }

        public DeviceDetailAttributes DeviceDetailAttributes
        {
            get { return deviceDetailsAttributes; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref deviceDetailsAttributes, value));
            }
        }

        public bool IsDeviceActionsPreview
        {
            get { return isDeviceActionsPreview; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isDeviceActionsPreview, value));
            }
        }

        public bool IsDeviceActionsEnabled
        {
            get { return isDeviceActionsEnabled; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isDeviceActionsEnabled, value));
            }
        }

        public bool IsDetailsPageErrorState
        {
            get { return isDetailsPageErrorState; }
            set
            {
                    UiDispatcher.SafeAction(() => SetProperty(ref isDetailsPageErrorState, value));
            }
        }

        public ObservableCollection<DeviceActionTile> DeviceActions
        {
            get { return deviceActions; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref deviceActions, value));
            }
        }

        public bool IsDeviceProfilesPreview
        {
            get { return isDeviceProfilesPreview; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isDeviceProfilesPreview, value));
            }
        }

        public ObservableCollection<DeviceProfileItem> DeviceProfiles
        {
            get { return deviceProfiles; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref deviceProfiles, value));
            }
        }

        public string SyncButtonDisabledMessage
        {
            get { return syncButtonDisabledMessage; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref syncButtonDisabledMessage, value));
            }
        }
        
        public bool IsProfileEmptyState
        {
            get { return isProfileEmptyState; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isProfileEmptyState, value));
            }
        }

        public bool ShowSyncStatusMessage
        {
            get { return showSyncStatusMessage; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showSyncStatusMessage, value));
            }
        }

        public bool IsSyncSuccessStatus
        {
            get { return isSyncSuccessStatus; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isSyncSuccessStatus, value));
            }
        }

        public string EulaStatusText
        {
            get { return eulaStatusText; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref eulaStatusText, value));
            }
        }

        public string EulaStatusColor
        {
            get { return eulaStatusColor; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref eulaStatusColor, value));
            }
        }

        public bool IsEulaStatusVisible
        {
            get { return isEulaStatusVisible; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isEulaStatusVisible, value));
            }
        }

        public string CurrentEulaUuid
        {
            get { return currentEulaUuid; }
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref currentEulaUuid, value));
            }
        }

        /// <summary>
        /// Gets or sets the EventCommand for navigate previous page
        /// </summary>
        public RelayCommand DeviceDetailGoBackCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for device attributes dialog box
        /// </summary>
        public AsyncRelayCommand<DeviceDetailAttributes> ViewDeviceAttributesCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for device action execution
        /// </summary>
        public AsyncRelayCommand<DeviceActionTile> ExecuteDeviceActionCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for view recovery key dialog box
        /// </summary>
        public AsyncRelayCommand<string> ViewRecoveryKeyCommand { get; set; }
        /// <summary>
        /// Gets or sets the EventCommand for Sync Device
        /// </summary>
        public AsyncRelayCommand<string> SyncDeviceCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for install remove profile action
        /// </summary>
        public AsyncRelayCommand<DeviceProfileItem> ExecuteProfileActionCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for sort profile action
        /// </summary>
        public RelayCommand<string> SortProfileItemsCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for close profile action
        /// </summary>
        public RelayCommand<DeviceProfileItem> CloseProfileActionStatusCommand { get; set; }

        /// <summary>
        /// Gets or sets the EventCommand for view EULAs
        /// </summary>
        public AsyncRelayCommand ViewEulaCommand { get; set; }

        /// <summary>
        /// Constructor that inject the dependencies required by the DeviceDetailPageViewModel
        /// </summary>
        /// <param name="logger">The logger service.</param>
        /// <param name="uiDispatcher">The <see cref="IUIDispatcher"/> service.</param>
        /// <param name="resourceLoader">The <see cref="IResourceLoader"/> service.</param>
        /// <param name="experienceManager">The <see cref="IExperienceManager"/> service.</param>
        /// <param name="deviceDetailsService"><see cref="deviceDetailsService"/> service</param>
        public DeviceDetailPageViewModel(ILogger<DeviceDetailPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IResourceLoader resourceLoader,
            IExperienceManager experienceManager,
            IAppSettings appSettings,
            IDeviceDetailsService deviceDetailsService,
            IDeviceAttributesDialogService deviceAttributesDialogService,
            IViewRecoveryKeyDialogService viewRecoveryKeyDialogService,
            IDeviceActionConfirmationDialogService deviceActionConfirmationDialogService,
            IDeviceEulaOrchestrationService deviceEulaOrchestrationService)
            : base(logger, uiDispatcher, resourceLoader)
        {
            this.AppSettings = appSettings;
            this.deviceDetailsService = deviceDetailsService;
            this.deviceAttributesDialogService = deviceAttributesDialogService;
            this.viewRecoveryKeyDialogService = viewRecoveryKeyDialogService;
            this.deviceActionConfirmationDialogService = deviceActionConfirmationDialogService;
            this.deviceEulaOrchestrationService = deviceEulaOrchestrationService;
            DeviceDetailGoBackCommand = new RelayCommand(DeviceDetailGoBackCommandClick);
            ViewDeviceAttributesCommand = new AsyncRelayCommand<DeviceDetailAttributes>(ViewDeviceAttributesCommandClickAsync);
            ExecuteDeviceActionCommand = new AsyncRelayCommand<DeviceActionTile>(ExecuteDeviceActionCommandClickAsync);
            ViewRecoveryKeyCommand = new AsyncRelayCommand<string>(ViewDeviceRecoveryKeyCommandClickAsync);
            SyncDeviceCommand = new AsyncRelayCommand<string>(SyncDeviceCommandClickAsync);
            ExecuteProfileActionCommand = new AsyncRelayCommand<DeviceProfileItem>(ExecuteProfileActionCommandClickAsync);
            CloseProfileActionStatusCommand = new RelayCommand<DeviceProfileItem>(CloseProfileActionStatusCommandClick);
            SortProfileItemsCommand = new RelayCommand<string>(SortProfileItemsCommandClick);
            ViewEulaCommand = new AsyncRelayCommand(ViewEulaCommandClickAsync);
        }

        /// <summary>
        /// Handles the Device Details Page with the Device info to be loaded.
        /// </summary>
        /// <param name="e">Instance of the navigated event args.</param>
        public virtual void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            // The UI state is set only when the navigation parameter is a NavigationParameters.
            // Any other parameter leaves MyDevice unset, and the loads then skip or fall back.
            if (e?.Parameter is NavigationParameters)
            {
                NavigationParameters param = e.Parameter as NavigationParameters;
                if (param != null)
                {
                    MyDevice = param.GetValue<MyDeviceTile>("SelectedDevice");
                    this.InitializeSyncButtonDisabledMessage();
                }
            }
        }

        /// <summary>
        /// Task to load all Device Detail Components
        /// </summary>
        public async Task LoadDeviceDetailPageDataAsync()
        {
            // ConfigureAwait(false) lets the section loads continue off the UI thread; each
            // property setter marshals back to the UI thread itself.
            await this.LoadDeviceDetailSectionsAsync().ConfigureAwait(continueOnCapturedContext : false);
        }

        /// <summary>
        /// Task to load Device Details Sections
        /// </summary>
        private async Task LoadDeviceDetailSectionsAsync()
        {
            try
            {
                // All three preview flags go up before any load starts so every section shows its
                // placeholder state from the first frame; each load clears its own flag in its
                // finally block.
                IsDeviceDetailPreview = true;
                IsDeviceActionsPreview = true;
                IsDeviceProfilesPreview = true;

                Task loadDeviceDetailsInfoTask = this.LoadDeviceDetailsInfoAsync();
                Task loadDeviceActionsTask = this.LoadDeviceActionsAsync();
                Task loadDeviceProfilesTask = this.LoadDeviceProfilesAsync();
                Task loadEnrollmentEulaTask = this.LoadEnrollmentEulaStatusAsync();
                // The four loads run concurrently and each catches its own exceptions and clears
                // its own preview flag, so one failing section does not hide or block the others;
                // the outer catch only logs what escapes them.
                await Task.WhenAll(loadDeviceDetailsInfoTask, loadDeviceActionsTask, loadDeviceProfilesTask, loadEnrollmentEulaTask).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(LoadDeviceDetailSectionsAsync));
            }
        }

        /// <summary>
        /// Initialize the disabled sync button message on the check if the device is enrolled or not
        /// </summary>
        private void InitializeSyncButtonDisabledMessage()
        {
            string disabledSyncButtonMessageTemplate = this.ResourceLoader.GetString("DisabledSyncDeviceButtonMessage/Text");
            // EnrollmentStatus is used directly as a resource key and its localized text fills the
            // template placeholder. This assumes MyDevice is not null.
            string status = this.ResourceLoader.GetString(MyDevice.EnrollmentStatus);
            SyncButtonDisabledMessage = string.Format(disabledSyncButtonMessageTemplate, status);
        }

        /// <summary>
        /// Method to localize the device profile status label
        /// </summary>
        /// <param name="profile">Device profile details</param>
        /// <returns>Localized profile label text</returns>
        private string GetLocalizeDeviceProfileStatusLabel(DeviceProfile profile)
        {
            string status = string.Empty;

            // A profile that is confirmed installed but whose installed version is below the
            // current version is reported as out of date instead. For example,
            // InstalledVersionValue 2 with CurrentVersionValue 3 gives OutOfDate, while 3 and 3
            // stays CONFIRMED_INSTALL.
            if (profile.InstallStatus == DeviceProfileStatus.ConfirmedInstall
                && profile.InstalledVersionValue < profile.CurrentVersionValue)
            {
                status = DeviceProfileStatus.OutOfDate;
            }
            else
            {
                status = profile.InstallStatus;
            }

            string statusLabel;
            switch (status)
            {
                case DeviceProfileStatus.ConfirmedInstall:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_CONFIRMED_INSTALL");
                    break;
                case DeviceProfileStatus.UnConfirmedInstall:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_UNCONFIRMED_INSTALL");
                    break;
                case DeviceProfileStatus.PendingRemoval:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_PENDING_REMOVAL");
                    break;
                case DeviceProfileStatus.PendingInstall:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_PENDING_INSTALL");
                    break;
                case DeviceProfileStatus.UnConfirmedRemoval:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_UNCONFIRMED_REMOVAL");
                    break;
                case DeviceProfileStatus.ConfirmedRemoval:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_CONFIRMED_REMOVAL");
                    break;
                case DeviceProfileStatus.OutOfDate:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_OUT_OF_DATE");
                    break;
                case DeviceProfileStatus.Unknown:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_UNKNOWN");
                    break;
                // Any status not listed, including null, falls back to the unknown label, so the
                // method always returns a resource string.
                default:
                    statusLabel = this.ResourceLoader.GetString("ProfileStatus_UNKNOWN");
                    break;
            }

            return statusLabel;
        }

        /// <summary>
        /// Asynchronously loads and processes device details information.
        /// </summary>
        public async Task LoadDeviceDetailsInfoAsync()
        {
            try
            {
                if (this.MyDevice != null)
                {
                    IsDeviceDetailPreview = true;
                    DeviceDetails responseData = await this.deviceDetailsService.GetDeviceDetailsDataAsync(this.MyDevice.DeviceUdid).ConfigureAwait(continueOnCapturedContext: false);
                    if (responseData != null)
                    {
                        var deviceDetailAttributes = new DeviceDetailAttributes
                        {
                            FriendlyName = responseData.FriendlyName,
                            DeviceSerialNumber = responseData.SerialNumber,
                            DeviceType = responseData.DeviceType,
                            OsVersion = responseData.OsVersion,
                            Ownership = responseData.Ownership,
                            DeviceUdid = responseData.DeviceUdid,
                            Imei = responseData.Imei,
                            WifiMacAddress = responseData.WifiMacAddress,
                            EnrollmentDate = responseData.EnrollmentDate is not null
                             ? DateTimeOffset.FromUnixTimeMilliseconds((long)responseData.EnrollmentDate).ToLocalTime().ToString("M/d/yyyy, h:mm:ss tt")
                             : string.Empty,
                            IsDataEncrypted = responseData.IsDataEncrypted,
                            DataEncryptionLabel = responseData.IsDataEncrypted ? "DeviceEncrypted" : "DeviceNotEncrypted"
                        };

                        this.DeviceDetailAttributes = deviceDetailAttributes;

                        // Evaluate IsViewSecurityKeyEnabled on the UI thread, after the attributes have been set.
                        UiDispatcher.SafeAction(() =>
                        {
                            bool isEncryptionKeyRecoveryEnabled = AppSettings.TenantCustomizationResponse.EncryptionKeyRecoveryEnabled;
                            // The recovery key button is enabled only when the platform string is
                            // exactly "AppleOsX" or "WinRT", the data is encrypted, and the tenant
                            // enables key recovery. For example, a "WinRT" device with
                            // IsDataEncrypted true still gets false when
                            // EncryptionKeyRecoveryEnabled is false.
                            DeviceDetailAttributes.IsViewSecurityKeyEnabled =
                                (MyDevice.Platform == "AppleOsX"
                                 || MyDevice.Platform == "WinRT")
                                && deviceDetailAttributes.IsDataEncrypted
                                && isEncryptionKeyRecoveryEnabled;
                        });

                    }
                    else
                    {
                        this.IsDetailsPageErrorState = true;
                    }
                }

                return;

            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(LoadDeviceDetailsInfoAsync));
                this.IsDetailsPageErrorState = true;
            }
            finally
            {
                IsDeviceDetailPreview = false;
            }
        }

        /// <summary>
        /// Asynchronously loads and processes device actions.
        /// </summary>
        private async Task LoadDeviceActionsAsync()
        {
            try
            {
                if (this.MyDevice != null)
                {
                    var data = await this.deviceDetailsService
                        .GetEnabledActionsDataAsync(this.MyDevice.DeviceUdid)
                        .ConfigureAwait(continueOnCapturedContext: false);
                    if(data != null)
                    {
                        // When data.Actions is null, Select yields null and the collection
                        // constructor throws; the catch then disables the actions button without
                        // replacing DeviceActions.
                        DeviceActions = new ObservableCollection<DeviceActionTile>(
                            data.Actions?.Select(e => new DeviceActionTile
                            {
                                ActionId = e.ActionId,
                                IconUrl = e.IconUrl,
                                ActionName = e.Name,
                                ActionType = e.ActionType,
                                PreText = e.PreText,
                                PostText = e.PostText,
                                InstallStatus = e.InstallStatus,
                                InstallUrl = e.Links.Install.href,
                                DevicePlatform = this.MyDevice.Platform
                            }));
                    }
                    // 1. Set the property
                    this.IsDeviceActionsEnabled = data?.Actions?.Any() ?? false;
                }
            }
            catch(Exception e)
            {
                this.logger.LogError(e, nameof(LoadDeviceActionsAsync));
                this.IsDeviceActionsEnabled = false;
            }
            finally
            {
                IsDeviceActionsPreview = false;
            }
        }

        /// <summary>
        /// Asynchronously loads and processes device profiles.
        /// </summary>
        private async Task LoadDeviceProfilesAsync()
        {
            try
            {
                if(this.MyDevice != null)
                {
                    var data = await this.deviceDetailsService.GetDeviceProfilesDataAsync(this.MyDevice.DeviceUdid).ConfigureAwait(continueOnCapturedContext: false);
                    // Profiles can be installed or removed only while the device status is exactly
                    // "Enrolled" or "PendingAgent"; any other status disables both profile
                    // actions.
                    bool deviceEnrollmentForProfileManagemet = MyDevice.EnrollmentStatus == "Enrolled" || MyDevice.EnrollmentStatus == "PendingAgent";
                    bool pushProfileDisabled = !this.AppSettings.TenantCustomizationResponse.PushProfileEnabled;

                    // A null or empty result and a thrown error both set the empty state, so the
                    // view cannot tell "no profiles" apart from "could not load".
                    if (data != null && data.Any())
                    {
                        DeviceProfiles = new ObservableCollection<DeviceProfileItem>(
                             data.OrderBy(e => e.Name)
                                    .Select(e => new DeviceProfileItem
                                    {
                                        ProfileId = e.ProfileId,
                                        ProfileName = e.Name,
                                        ProfileDescription = e.Description,
                                        ProfileInstallStatus = e.InstallStatus,
                                        LocalizedProfileStatusLabel = this.GetLocalizeDeviceProfileStatusLabel(e),
                                        CurrentVersionValue = e.CurrentVersionValue,
                                        InstalledVersionValue = e.InstalledVersionValue,
                                        AssignmentType = e.AssignmentType,
                                        IsOptionalProfileActionEnabled = deviceEnrollmentForProfileManagemet && (!pushProfileDisabled || !((e.AssignmentType == "OPTIONAL"))),
                                        IsAutoProfileActionEnabled = deviceEnrollmentForProfileManagemet && (!pushProfileDisabled || !((e.AssignmentType == "AUTO") && e.CurrentVersionValue == e.InstalledVersionValue))
                                    }));

                        this.IsProfileEmptyState = false;
                    }
                    else
                    {
                        this.IsProfileEmptyState = true;
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(LoadDeviceProfilesAsync));
                this.IsProfileEmptyState = true;
            }
            finally
            {
                // This clears the action preview flag as well, so whichever of the profile or
                // action loads finishes first ends the action placeholder; LoadDeviceActionsAsync
                // clears it again when it finishes.
                IsDeviceProfilesPreview = false;
                // Removing this line leaves the action placeholder governed only by
                // LoadDeviceActionsAsync.
                IsDeviceActionsPreview = false;
            }
        }

        /// <summary>
        /// HNTR-SUP-NAT-W-06: method to be executed when go back button click
        /// </summary>
        private void DeviceDetailGoBackCommandClick()
        {
            Experience.GoBack();
        }

        /// <summary>
        /// Shows the dialog to enable View Device Attributes
        /// </summary>
        /// <returns>view device attributes command task.</returns>
        private async Task ViewDeviceAttributesCommandClickAsync(DeviceDetailAttributes deviceDetailAttributes)
        {
            try
            {
                await this.deviceAttributesDialogService.ShowAsync(deviceDetailAttributes).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ViewDeviceAttributesCommandClickAsync));
            }
        }
        /// <summary>
        /// Shows the confirmation action dialog box
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ExecuteDeviceActionCommandClickAsync(DeviceActionTile deviceActionTile)
        {
            try
            {
                // "quickAction" entries run immediately through their install URL without a
                // confirmation dialog; every other action type builds its description and then
                // goes through the confirmation dialog.
                if (deviceActionTile.ActionType == "quickAction")
                {
                    QuickActionStatus quickActionStatus = await this.deviceDetailsService
                        .ExecuteQuickActionDataAsync(deviceActionTile.InstallUrl)
                        .ConfigureAwait(continueOnCapturedContext: false);
                    UiDispatcher.SafeAction(() =>
                    {
                        deviceActionTile.InstallStatus = quickActionStatus?.Status;
                        // The tile stays in its processing state only while the returned status
                        // equals the PROCESSING name; a null response clears both the status and
                        // the processing flag.
                        deviceActionTile.IsQuickActionProcessing = quickActionStatus?.Status == QuickActionStatusType.PROCESSING.ToString();
                    });
                }
                else
                {
                    UpdateLocalizedActionDescription(deviceActionTile);
                    await this.deviceActionConfirmationDialogService.ShowAsync(deviceActionTile).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ExecuteDeviceActionCommandClickAsync));
            }
        }

        /// <summary>
        /// Shows the dialog to enable view recovery key
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
       private async Task ViewDeviceRecoveryKeyCommandClickAsync(string deviceUdid)
        {
            try
            {
                await this.viewRecoveryKeyDialogService.ShowAsync(deviceUdid).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ViewDeviceRecoveryKeyCommandClickAsync));
            }
        }

        /// <summary>
        /// Sync Device Command Task
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task SyncDeviceCommandClickAsync(string deviceUdid)
        {
            try
            {
                IsSyncSuccessStatus = await this.deviceDetailsService.PostSyncDeviceDataAsync(deviceUdid).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(SyncDeviceCommandClickAsync));
                IsSyncSuccessStatus = false;
            }
            finally
            {
                // The status message is shown whether the sync call succeeded, returned false or
                // threw; IsSyncSuccessStatus tells the view which message to use.
                ShowSyncStatusMessage = true;
            }
        }

        /// <summary>
        /// Install remove Profile action command Task
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ExecuteProfileActionCommandClickAsync(DeviceProfileItem profile)
        {
            try
            {
                bool apiResult;
                // The API call is chosen by substring: any action label that contains "Remove"
                // (case-sensitive) deletes the profile, and every other label installs it. The
                // same label is then used as the resource key for the success message.
                if (profile.ProfileActionLabel.Contains("Remove"))
                {
                    apiResult = await this.deviceDetailsService.DeleteProfileActionDataAsync(this.MyDevice.DeviceUdid, profile.ProfileId).ConfigureAwait(continueOnCapturedContext: false);
                }
                else
                {
                    apiResult = await this.deviceDetailsService.PutProfileActionDataAsync(this.MyDevice.DeviceUdid, profile.ProfileId).ConfigureAwait(continueOnCapturedContext: false);
                }

                this.UpdateProfileInfoBar(profile, apiResult);
            }
            catch(Exception e)
            {
                this.logger.LogError(e, nameof(ExecuteProfileActionCommandClickAsync));
                this.UpdateProfileInfoBar(profile, false);
            }
        }

        /// <summary>
        /// Updates the Info Bar message informed by a profile action.
        /// </summary>
        /// <param name="profile">The current profile.</param>
        /// <param name="apiResult">Result of the API call to apply the profile action.</param>
        private void UpdateProfileInfoBar(DeviceProfileItem profile, bool apiResult)
        {
            var profileAction = this.ResourceLoader.GetString(profile.ProfileActionLabel);
            // The success message embeds the localized action name; the failure message is
            // generic. A thrown exception is reported as a failure.
            var actionResultMessage = apiResult ? string.Format(this.ResourceLoader.GetString("ProfileActionStatusMessageSuccess/Text"), profileAction) :
                                                                this.ResourceLoader.GetString("ProfileActionStatusMessageFailure/Text");
            // The status bar fields change on the profile item itself, so the update is marshalled
            // to the UI thread like the page's own properties.
            UiDispatcher.SafeAction(() =>
            {
                profile.ShowProfileActionStatus = true;
                profile.ProfileActionStatusMessage = actionResultMessage;
            });
        }

        /// <summary>
        /// Close Profile Status Message
        /// </summary>
        /// <param name="profile">Device Profile Instance</param>
        private void CloseProfileActionStatusCommandClick(DeviceProfileItem profile)
        {
            UiDispatcher.SafeAction(() =>
            {
                profile.ShowProfileActionStatus = false;
                profile.ProfileActionStatusMessage = string.Empty;
            });
        }


        /// <summary>
        /// Updates the localized description of a device action by retrieving the appropriate localized string
        /// and replacing a placeholder with the device's name.
        /// </summary>
        private void UpdateLocalizedActionDescription(DeviceActionTile deviceActionTile)
        {
            try
            {
                deviceActionTile.DeviceName = MyDevice.DeviceName;

                // Only these four action names get a localized description with the device name
                // substituted; for any other action, LocalizedActionDescription keeps whatever
                // value it had.
                if (deviceActionTile.ActionName == "Enterprise Wipe" ||
                     deviceActionTile.ActionName == "Delete Device" ||
                     deviceActionTile.ActionName == "Clear Device Passcode" ||
                     deviceActionTile.ActionName == "Change Device Passcode")
                {
                    // The key is built by removing spaces, so "Enterprise Wipe" reads the resource
                    // "DeviceActionDesc_EnterpriseWipe/Text".
                    string actionKey = $"DeviceActionDesc_{deviceActionTile.ActionName.Replace(" ", string.Empty)}/Text";
                    string repositoryDescription = ResourceLoader.GetString(actionKey);
                    deviceActionTile.LocalizedActionDescription = string.Format(repositoryDescription, deviceActionTile.DeviceName);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to retrieve or process the localized description.");
                deviceActionTile.LocalizedActionDescription = string.Empty;
            }
            finally
            {
                // The notification is raised on this view model under the tile's property name,
                // not on the tile, and it fires even when the description was left unchanged or
                // reset by the catch.
                UiDispatcher.SafeAction(() =>
                   OnPropertyChanged(nameof(deviceActionTile.LocalizedActionDescription))
                );
            }           
        }

        /// <summary>
        /// Sorts the DeviceProfiles collection based on the provided sorting parameter.
        /// </summary>
        /// <param name="sortParams">A string indicating the desired sorting order. 
        /// The method checks for 'profileName' or 'profileStatus', along with optional 'descending' keyword to determine sorting.
        /// </param>
        private void SortProfileItemsCommandClick(string sortParams)
        {
            if (DeviceProfiles == null || !DeviceProfiles.Any())
            {
                return;
            }

            // Any parameter that does not contain "profileName" sorts by the localized status
            // label. The check ignores case, and a null parameter throws here, since only an empty
            // or null collection is guarded.
            var sortBy = sortParams.Contains("profileName", StringComparison.OrdinalIgnoreCase)
                                ? (Func<DeviceProfileItem, object>)(item => item.ProfileName)
                                : item => item.LocalizedProfileStatusLabel;

            var sortedProfiles = sortParams.Contains("descending", StringComparison.OrdinalIgnoreCase)
                                        ? DeviceProfiles.OrderByDescending(sortBy)
                                        : DeviceProfiles.OrderBy(sortBy);

            // A new collection is assigned instead of moving items in place, so bindings see one
            // replace notification.
            DeviceProfiles = new ObservableCollection<DeviceProfileItem>(sortedProfiles);

        }

        /// <summary>
        /// Asynchronously loads and processes EULA status information for device according to enrollment status
        /// </summary>
        private async Task LoadEnrollmentEulaStatusAsync()
        {
            try
            {
                // This load runs even when MyDevice is null and passes a null UDID to the
                // orchestration service. A thrown error, including a null status, only hides the
                // EULA status and keeps the earlier text, color and UUID.
                DeviceEulaStatus status = await this.deviceEulaOrchestrationService
                    .LoadEulaStatusAsync(MyDevice?.DeviceUdid)
                    .ConfigureAwait(continueOnCapturedContext: false);
                this.IsEulaStatusVisible = status.IsVisible;
                this.CurrentEulaUuid = status.EulaUuid;
                this.EulaStatusText = status.StatusText;
                this.EulaStatusColor = status.StatusColor;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error loading enrollment EULA status for device {DeviceUdid}", this.MyDevice?.DeviceUdid);
                this.IsEulaStatusVisible = false;
            }
        }

        /// <summary>
        /// Opens EULA action command
        /// </summary>
        private async Task ViewEulaCommandClickAsync()
        {
            try
            {
                // Viewing agreements needs a non-blank device UDID; without one the flow is
                // skipped with only a warning.
                if (string.IsNullOrWhiteSpace(this.MyDevice?.DeviceUdid))
                {
                    this.logger.LogWarning("Cannot view EULAs: missing Device UDID");
                    return;
                }

                DeviceEulaStatus status = await this.deviceEulaOrchestrationService
                    .ExecuteViewEulaFlowAsync(this.MyDevice)
                    .ConfigureAwait(continueOnCapturedContext: false);
                // A null result from the flow leaves the current EULA status on screen unchanged.
                if (status != null)
                {
                    this.IsEulaStatusVisible = status.IsVisible;
                    this.CurrentEulaUuid = status.EulaUuid;
                    this.EulaStatusText = status.StatusText;
                    this.EulaStatusColor = status.StatusColor;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error viewing enrollment EULAs");
            }
        }
    }
}
