/*
 * Backs the support page by loading the user's device tiles, pending EULA flags, MFA devices,
 * resource links and contact details, and showing an enrollment EULA overlay for the current
 * device. LoadSupportPageDataAsync first loads MyDevices, then marks tiles with pending EULAs,
 * then runs the MFA, links, contact and overlay checks together, since each of those reads or
 * updates the MyDevices tiles. MyDevices is the shared state: RefreshDevicesNeedingAction rebuilds
 * DevicesNeedAction and its title from it after every change. Every bindable property assigns
 * through UiDispatcher.SafeAction. When the overlay reports a finished EULA action, the device
 * list and pending flags are reloaded.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Input;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.App.Logic.Models.Support;
    using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
    using EvviNo.Hub.Sdk.Settings;

    /// <summary>
    /// This is the VM for the <see cref="Views.Native.SupportPage"/>.
    /// </summary>
    public class SupportPageViewModel : SupportViewModelBase
    {
        private readonly IDeviceSupportService deviceSupportService;
        private readonly ILaunchServiceFactory launchServiceFactory;
        private readonly IEnrollmentEulaService enrollmentEulaService;
        private readonly IEulaOverlayViewModel eulaOverlayViewModel;
        private ObservableCollection<ResourcesLinkTile> resourcesLinks;
        private ObservableCollection<MyDeviceTile> myDevices;
        private ObservableCollection<MyMfaDevice> myMfaDevicesData;
        private string supportHeaderTitle;
        /// <summary>
        /// Rebuilt as a new collection by RefreshDevicesNeedingAction from MyDevices; it is never
        /// edited in place.
        /// </summary>
        private ObservableCollection<MyDeviceTile> devicesNeedAction;
        private string devicesNeedActionLocalizedTitle;
        private bool isDeviceNeedActionSectionVisible;
        private bool isContactInfoVisible;
        private bool isChangeMfaDeviceButtonVisible;
        /// <summary>
        /// Read once from appSettings.MdmUdid in the constructor. It marks the current tile with an
        /// exact, case-sensitive match in LoadMyDevicesAsync and CheckEnrollmentEulasAsync's tile
        /// lookup, but with a case-insensitive match against EULA device lists.
        /// </summary>
        private readonly string currentDeviceUdid;
        private bool isSupportPreviewScreenVisible;
        private bool isSupportSectionPillsVisible;
        private bool isResourcesLinksSectionVisible;
        private bool isAddDeviceEnabled;
        /// <summary>
        /// Null when the contact data has no email, so the view can tell whether to show the email
        /// row.
        /// </summary>
        private ContactInfoItem supportEmail;
        private ContactInfoItem supportPhoneNumber;

        /// <summary>
        /// Gets the experience manager.
        /// </summary>
        protected IExperienceManager ExperienceManager { get; }

        // Alert dialog services.
        protected IChangeMfaDeviceDialogService changeMfaDeviceDialogService { get; }

        /// <summary>
        /// The constructor subscribes to this overlay's EulaActionCompleted event, and
        /// LoadSupportPageAsync hides it before each load.
        /// </summary>
        public IEulaOverlayViewModel EulaOverlayViewModel => this.eulaOverlayViewModel;

        /// <summary>
        /// Gets or sets the Resources Links data.
        /// </summary>
        public ObservableCollection<ResourcesLinkTile> ResourcesLinks
        {
            get => this.resourcesLinks;
            // Like every bindable property in this class, the setter runs SetProperty inside
            // UiDispatcher.SafeAction, so loaders may assign from any continuation. SetProperty
            // raises change notification only when the new value differs from the stored one.
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.resourcesLinks, value));
        }

        /// <summary>
        /// Gets the add device dialog service
        /// </summary>
        protected IAddNewDeviceDialogService addNewDeviceDialogService { get; }

        /// <summary>
        /// Gets or sets the device data.
        /// </summary>
        public ObservableCollection<MyDeviceTile> MyDevices
        {
            get => this.myDevices;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.myDevices, value));
        }

        /// <summary>
        /// Gets or sets the device data associated to MFA devices.
        /// </summary>
        public ObservableCollection<MyMfaDevice> MyMfaDevicesData
        {
            get => this.myMfaDevicesData;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.myMfaDevicesData, value));
        }

        /// <summary>
        /// Gets or sets the Support Header Title.
        /// </summary>
        public string SupportHeaderTitle
        {
            get => this.supportHeaderTitle;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.supportHeaderTitle, value));
        }

        /// <summary>
        /// Gets or sets the Devices that need Action.
        /// </summary>
        public ObservableCollection<MyDeviceTile> DevicesNeedAction
        {
            get => this.devicesNeedAction;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.devicesNeedAction, value));
        }

        /// <summary>
        /// Gets or sets the Actions Needed Localized Text.
        /// </summary>
        public string DevicesNeedActionLocalizedTitle
        {
            get => this.devicesNeedActionLocalizedTitle;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.devicesNeedActionLocalizedTitle, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets the Devices that need Action section visibility.
        /// </summary>
        public bool IsDeviceNeedActionSectionVisible
        {
            get => this.isDeviceNeedActionSectionVisible;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isDeviceNeedActionSectionVisible, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets the Contact Information visibility.
        /// </summary>
        public bool IsContactInfoVisible
        {
            get => this.isContactInfoVisible;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isContactInfoVisible, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets the Change MFA Device button visibility.
        /// </summary>
        public bool IsChangeMfaDeviceButtonVisible
        {
            get => this.isChangeMfaDeviceButtonVisible;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isChangeMfaDeviceButtonVisible, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets the Support section pill visibility.
        /// </summary>
        public bool IsSupportPreviewScreenVisible
        {
            get => this.isSupportPreviewScreenVisible;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isSupportPreviewScreenVisible, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets the Support section pills visibility.
        /// </summary>
        public bool IsSupportSectionPillsVisible
        {
            get => this.isSupportSectionPillsVisible;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isSupportSectionPillsVisible, value));
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets the Resources link pills visibility.
        /// </summary>
        public bool IsResourcesLinksSectionVisible
        {
            get => this.isResourcesLinksSectionVisible;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isResourcesLinksSectionVisible, value));
        }

        /// <summary>
        /// Seeded from the tenant's RegisterDeviceEnabled setting in the constructor; no other code
        /// in this class changes it.
        /// </summary>
        public bool IsAddDeviceEnabled
        {
            get => this.isAddDeviceEnabled;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.isAddDeviceEnabled, value));
        }

        public ContactInfoItem SupportEmail
        {
            get => this.supportEmail;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.supportEmail, value));
        }

        public ContactInfoItem SupportPhoneNumber
        {
            get => this.supportPhoneNumber;
            set => UiDispatcher.SafeAction(() => this.SetProperty(ref this.supportPhoneNumber, value));
        }

        /// <summary>
        /// Gets or sets the navigation to device detail page command.
        /// </summary>
        public RelayCommand<MyDeviceTile> GoToDeviceDetailCommand { get; set; }

        /// <summary>
        /// Shows the change-MFA dialog with the current MyMfaDevicesData, which is still null if
        /// the MFA load has not finished or found no devices.
        /// </summary>
        public AsyncRelayCommand ChangeMfaDevicesCommand { get; set; }

        public AsyncRelayCommand AddDeviceCommand { get; set; }

        /// <summary>
        /// Gets or sets the Launch Resource Link Command.
        /// </summary>
        public AsyncRelayCommand<ResourcesLinkTile> LaunchResourcesLinkCommand { get; set; }

        /// <summary>
        /// Handles the contact rows; only an email item launches anything.
        /// </summary>
        public AsyncRelayCommand<ContactInfoItem> ContactInfoCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportPageViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger (injected)</param>
        /// <param name="uiDispatcher">The UI Dispatcher (injected)</param>
        /// <param name="resourceLoader">The resources (injected)</param>
        /// <param name="deviceSupportService">the service that provides support details</param>
        /// <param name="experienceManager">the experiences service (injected)</param>
        /// <param name="addNewDeviceDialogService">The add new device dialog (injected)</param>
        /// <param name="appSettings">The AppSetings instance (injected)</param>
        /// <param name="launchServiceFactory">The launch service factory (injected)</param>
        /// <param name="changeMfaDeviceDialogService">The Change Mfa Device dialog (injected)</param>
        /// <param name="enrollmentEulaService">The enrollment EULA service (injected)</param>
        /// <param name="eulaOverlayViewModel">The EULA overlay viewModel (injected)</param>
        public SupportPageViewModel(ILogger<SupportPageViewModel> logger, IUIDispatcher uiDispatcher, IResourceLoader resourceLoader, IDeviceSupportService deviceSupportService,  IExperienceManager experienceManager, IAddNewDeviceDialogService addNewDeviceDialogService, IAppSettings appSettings, ILaunchServiceFactory launchServiceFactory, IChangeMfaDeviceDialogService changeMfaDeviceDialogService, IEnrollmentEulaService enrollmentEulaService, IEulaOverlayViewModel eulaOverlayViewModel) : base(logger, uiDispatcher, resourceLoader)
        {
            this.deviceSupportService = deviceSupportService;
            this.ExperienceManager = experienceManager;
            this.addNewDeviceDialogService = addNewDeviceDialogService;
            this.launchServiceFactory = launchServiceFactory;
            this.changeMfaDeviceDialogService = changeMfaDeviceDialogService;
            this.enrollmentEulaService = enrollmentEulaService;
            this.eulaOverlayViewModel = eulaOverlayViewModel;
            // Uses the tenant's SelfServiceLabel when it is non-empty; otherwise it falls back to
            // the localized "Support/Text" string. For example, a label of "" gives the resource
            // text.
            this.SupportHeaderTitle = !string.IsNullOrEmpty(appSettings.TenantCustomizationResponse.SelfServiceLabel) ?
                                     appSettings.TenantCustomizationResponse.SelfServiceLabel : this.ResourceLoader.GetString("Support/Text");
            // Reads TenantCustomizationResponse and MdmUdid once, so tenant or device changes
            // after construction are not reflected here.
            this.IsAddDeviceEnabled = appSettings.TenantCustomizationResponse.RegisterDeviceEnabled;
            this.currentDeviceUdid = appSettings.MdmUdid;
            this.logger.LogInformation("The current device udid is: {currentDeviceUdid} ", this.currentDeviceUdid);
            // Navigation runs inside UiDispatcher.SafeAction with the tapped tile as the command
            // parameter.
            this.GoToDeviceDetailCommand = new RelayCommand<MyDeviceTile>((myDevice) => this.UiDispatcher.SafeAction(() =>
            {
                this.GoToDeviceDetail(myDevice);
            }));

            this.AddDeviceCommand = new AsyncRelayCommand(async () => await this.AddDeviceClickedAsync());

            // The link launch is nested inside UiDispatcher.SafeActionAsync, and both awaits use
            // ConfigureAwait(false).
            this.LaunchResourcesLinkCommand = new AsyncRelayCommand<ResourcesLinkTile>(async (link) => await this.UiDispatcher.SafeActionAsync(async () => await this.ResourcesLinkItemClickedAsync(link).ConfigureAwait(false)).ConfigureAwait(false));
            this.ChangeMfaDevicesCommand = new AsyncRelayCommand(async () => await this.ChangeMfaDevicesClickedAsync().ConfigureAwait(false));
            this.ContactInfoCommand = new AsyncRelayCommand<ContactInfoItem>(async (contactInfoItem) => await this.ContactInfoCommandClickedAsync(contactInfoItem));
            // Lets the page refresh badges and the needs-action list after the overlay's accept or
            // decline flow finishes.
            this.eulaOverlayViewModel.EulaActionCompleted += this.OnEulaActionCompleted;
        }

        /// <summary>
        /// Public entry point that the page awaits to fill every section.
        /// </summary>
        public async Task LoadSupportPageDataAsync()
        {
            await this.LoadSupportPageAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The steps run in order because they depend on each other. Device tiles must exist before
        /// pending-EULA flags can be written onto them, and the MFA and overlay steps also look
        /// tiles up in MyDevices.
        /// </summary>
        private async Task LoadSupportPageAsync()
        {
            try
            {
                // Hides any overlay from an earlier load so a stale EULA is not left on screen
                // while data reloads.
                this.eulaOverlayViewModel.Hide();
                this.IsSupportPreviewScreenVisible = true;
                await this.LoadMyDevicesAsync().ConfigureAwait(false);
                // With a null or empty MyDevices, false is passed and the EULA fetch is skipped,
                // so the tile loop there never runs over a missing list.
                await this.LoadPendingEulasForDevicesAsync(this.MyDevices?.Any() == true).ConfigureAwait(false);

                var loadMyMfaDevicesDataTask = this.LoadMyMfaDevicesDataAsync();
                var loadResourcesLinksTask = this.LoadResourcesLinksAsync();
                var loadContactInfoTask = this.LoadContactInfoAsync();
                var checkEnrollmentEulaTask = this.CheckEnrollmentEulasAsync();
                // Each of the four tasks catches and logs its own exceptions. One failing section
                // therefore does not cancel the others, and WhenAll still waits for all of them.
                await Task.WhenAll(loadResourcesLinksTask, loadMyMfaDevicesDataTask, loadContactInfoTask, checkEnrollmentEulaTask).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Logs only; the finally block still resets the visibility flags.
                this.logger.LogError(ex, nameof(this.LoadSupportPageAsync));
            }
            finally
            {
                // Runs on success or failure, so the preview or placeholder state never stays on.
                // For example, with no links but an email present, IsContactInfoVisible is true
                // and the pills show.
                this.IsSupportPreviewScreenVisible = false;
                this.IsSupportSectionPillsVisible = this.IsResourcesLinksSectionVisible || this.IsContactInfoVisible;
            }
        }

        /// <summary>
        /// Turns the service's device records into tiles, newest first. A null or empty result
        /// leaves MyDevices as it was: the previous list, or null on first load.
        /// </summary>
        public async Task LoadMyDevicesAsync()
        {
            try
            {
                var devices = await this.deviceSupportService.GetMyDevicesDataAsync().ConfigureAwait(false);
                if(devices != null && devices.Any())
                {
                    // For statuses Enrolled, AppCatalogOnly and PendingAgent, the service
                    // compliance value is kept and sync is enabled. Any other status shows
                    // "NotAvailable" with sync disabled. For example, status "Unenrolled" with
                    // compliance "Compliant" becomes "NotAvailable" with sync off. The query is
                    // deferred and only runs when the collection is built below.
                    var updatedDevices = devices
                        .Select(e => new MyDeviceTile
                        {
                            DeviceUdid = e.DeviceUdid,
                            DeviceName = e.DeviceName,
                            EnrollmentStatus = e.EnrollmentStatus,
                            ComplianceStatus = e.EnrollmentStatus switch
                            {
                                "Enrolled" or "AppCatalogOnly" or "PendingAgent" => e.ComplianceStatus,
                                _ => "NotAvailable"
                            },
                            LastSeenOnMilliseconds = e.LastSeenOn,
                            Platform = e.Platform,
                            IsCurrentDevice = e.DeviceUdid == this.currentDeviceUdid,
                            IsSyncButtonEnabled = e.EnrollmentStatus switch
                            {
                                "Enrolled" or "AppCatalogOnly" or "PendingAgent" => true,
                                _ => false
                            }
                        });

                    // The tiles are built and assigned inside the dispatcher action, and the
                    // needs-action list is then recomputed from the new tiles.
                    await this.UiDispatcher.SafeActionAsync(() =>
                    {
                        // Replaces the whole collection and sorts by LastSeenOnMilliseconds
                        // descending, so a device seen at 2000 comes before one seen at 1000. New
                        // tiles do not get HasPendingEula set here; that flag comes from the next
                        // LoadPendingEulasForDevicesAsync call.
                        this.MyDevices = new ObservableCollection<MyDeviceTile>(updatedDevices.OrderByDescending(e => e.LastSeenOnMilliseconds));
                        // Must follow the assignment, because it reads the new MyDevices.
                        this.RefreshDevicesNeedingAction();
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.LoadMyDevicesAsync));
            }
        }

        /// <summary>
        /// Sets HasPendingEula on each tile from the service's pending enrollment EULAs, then
        /// rebuilds the needs-action list.
        /// </summary>
        private async Task LoadPendingEulasForDevicesAsync(bool isDevicePresent)
        {
            try
            {
                // Callers pass whether MyDevices has any tile; without tiles there is nothing to
                // flag.
                if(!isDevicePresent)
                {
                    return;
                }

                PendingEnrollmentEulaRootResponse devicesWithEulaResponse = await this.enrollmentEulaService.GetPendingEnrollmentEulaAsync().ConfigureAwait(false);

                // A failed fetch leaves the HasPendingEula flags unchanged; an empty list clears
                // them below.
                if (devicesWithEulaResponse?.Eulas == null)
                {
                    return;
                }

                // aggregate all device with pending Eula Response from all eulas
                var devicesWithPendingEulas = new HashSet<string>(
                    devicesWithEulaResponse.Eulas
                        .Where(eula => eula.Devices != null)
                        .SelectMany(eula => eula.Devices)
                        .Select(device => device.DeviceUdid)
                        .Where(udid => !string.IsNullOrWhiteSpace(udid)),
                    StringComparer.OrdinalIgnoreCase);

                // The set built above merges device UDIDs from every EULA, skips blank ones and
                // compares case-insensitively, so duplicates collapse. EULA A listing "abc" and
                // EULA B listing "ABC" give one entry.
                await this.UiDispatcher.SafeActionAsync(() =>
                {
                    foreach (var device in this.MyDevices)
                    {
                        // Every tile is overwritten, so a device no longer listed in any EULA has
                        // its flag cleared, not just left as it was.
                        device.HasPendingEula = devicesWithPendingEulas.Contains(device.DeviceUdid);
                    }
                    // Pending EULAs count as a needs-action reason, so the list must be rebuilt
                    // after the flags change.
                    this.RefreshDevicesNeedingAction();
                }).ConfigureAwait(false);

                // Logs the number of distinct UDIDs in the response, which can include devices
                // with no tile in MyDevices.
                this.logger.LogInformation("Marked {Count} devices with pending EULAs", devicesWithPendingEulas.Count);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error loading pending EULAs for devices");
            }
        }

        /// <summary>
        /// A device needs action if its enrollment status is EnterpriseWipePending, Unenrolled,
        /// DeviceWipePending or UnenrolledByFeedbackService, or if it has a pending EULA. MyDevices
        /// must be non-null when this is called.
        /// </summary>
        private void RefreshDevicesNeedingAction()
        {
            // The query is deferred, so it is evaluated twice over the same MyDevices: once for
            // the count and once for the new collection.
            var devicesNeedingAction = this.MyDevices.Where(device => 
                device.EnrollmentStatus == "EnterpriseWipePending" ||
                device.EnrollmentStatus == "Unenrolled" ||
                device.EnrollmentStatus == "DeviceWipePending" || 
                device.EnrollmentStatus == "UnenrolledByFeedbackService" ||
                device.HasPendingEula);

            int itemCount = devicesNeedingAction.Count();
            // The count is passed as the format argument to the localized
            // "ActionNeededOnDevice/Text" string; with two matching tiles the title is formatted
            // with 2.
            this.DevicesNeedActionLocalizedTitle = string.Format(
                this.ResourceLoader.GetString("ActionNeededOnDevice/Text"), 
                itemCount);
            // The section is hidden when no tile qualifies, even though the title is still set.
            this.IsDeviceNeedActionSectionVisible = itemCount > 0;
            this.DevicesNeedAction = new ObservableCollection<MyDeviceTile>(devicesNeedingAction);
        }

        private void GoToDeviceDetail(MyDeviceTile myDevice)
        {
            // Passes the tapped tile itself to the detail page under the "SelectedDevice"
            // parameter name.
            var parameter = new NavigationParameters();
            parameter.Add("SelectedDevice", myDevice);
            this.ExperienceManager.Navigate(HubExperiences.DeviceDetailPage.Name, parameter);
        }

        public async Task LoadResourcesLinksAsync()
        {
            try
            {
                // Maps the service's default support links to tiles and updates section
                // visibility.
                ResourcesLinks resourcesLinksData = await this.deviceSupportService.GetResourcesLinksDataAsync().ConfigureAwait(false);
                if (resourcesLinksData != null)
                {
                    this.ResourcesLinks = new ObservableCollection<ResourcesLinkTile>(
                        resourcesLinksData.SupportResourcesLinks?.Default?.Select(e => new ResourcesLinkTile
                        {
                            Title = e.Title,
                            WebLink = e.WebLink
                        }));
                }

                // Evaluated even when the data is null. Any null in the chain makes the comparison
                // false, as does a Count of 0, so the section shows only with at least one default
                // link. A null response leaves ResourcesLinks unchanged but hides the section.
                this.IsResourcesLinksSectionVisible = resourcesLinksData?.SupportResourcesLinks?.Default?.Count > 0;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.LoadResourcesLinksAsync));
                // The section is hidden on any failure, so a broken fetch shows nothing instead of
                // stale links.
                this.IsResourcesLinksSectionVisible = false;
            }
        }

        /// <summary>
        /// Builds up to two contact rows from the service data and shows the contact section when
        /// at least one exists.
        /// </summary>
        private async Task LoadContactInfoAsync()
        {
            try
            {
                ContactInfo contactInfo = await this.deviceSupportService.GetContactInfoDataAsync().ConfigureAwait(false);
                // Clears both rows and hides the section when no contact data comes back.
                if (contactInfo == null)
                {
                    this.SupportEmail = null;
                    this.SupportPhoneNumber = null;
                    this.IsContactInfoVisible = false;
                    return;
                }

                // An empty email yields no row. The ContactInfoKey values set here are what
                // ContactInfoCommandClickedAsync checks to decide what to launch.
                this.SupportEmail = string.IsNullOrEmpty(contactInfo.SupportEmail) ? null : new ContactInfoItem
                {
                    ContactInfoIcon = "\xE715",
                    ContactInfoKey = "ContactInfo_Email",
                    ContactInfoValue = contactInfo.SupportEmail
                };

                this.SupportPhoneNumber = string.IsNullOrEmpty(contactInfo.SupportPhoneNumber) ? null : new ContactInfoItem
                {
                    ContactInfoIcon = "\xE717",
                    ContactInfoKey = "ContactInfo_Phone",
                    ContactInfoValue = contactInfo.SupportPhoneNumber
                };

                // For example, an empty email with a non-empty phone number shows the section with
                // only the phone row.
                this.IsContactInfoVisible = (this.SupportEmail != null || this.SupportPhoneNumber != null);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.LoadContactInfoAsync));
                this.IsContactInfoVisible = false;
            }
        }

        /// <summary>
        /// Shows the add-device dialog; nothing here reloads the page afterwards.
        /// </summary>
        private async Task AddDeviceClickedAsync()
        {
            await this.addNewDeviceDialogService.ShowAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the tapped link in the weblink launch service. If the factory returns no service,
        /// nothing happens, and launch errors are logged instead of surfacing.
        /// </summary>
        private async Task ResourcesLinkItemClickedAsync(ResourcesLinkTile resourcesLink)
        {
            try
            {
                var weblink = this.launchServiceFactory.GetWeblinkLaunchService();
                if (weblink != null)
                {
                    await weblink.LaunchWeblinkAsync(resourcesLink.WebLink).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.ResourcesLinkItemClickedAsync));
            }
        }

        /// <summary>
        /// Checks for pending enrollment EULAs and shows the overlay if found.
        /// </summary>
        private async Task CheckEnrollmentEulasAsync()
        {
            try
            {
                var response = await this.enrollmentEulaService.GetPendingEnrollmentEulaAsync().ConfigureAwait(false);
                // Stops early when the response is missing or lists no EULAs.
                if (response?.Eulas == null || !response.Eulas.Any())
                {
                    return;
                }

                var deviceUdid = this.currentDeviceUdid;
                // Without a current device UDID, no EULA entry can be matched to this device.
                if (string.IsNullOrWhiteSpace(deviceUdid))
                {
                    return;
                }

                // Check each enrollment EULA
                foreach (var eula in response.Eulas)
                {
                    // Check if current device is in the devices list
                    var currentDevice = eula.Devices?.FirstOrDefault(d =>
                        d.DeviceUdid?.Equals(deviceUdid, StringComparison.OrdinalIgnoreCase) == true);

                    // EULAs are checked in response order, and the first one listing this device
                    // with retrievable content wins.
                    if (currentDevice != null)
                    {
                        // Found a pending EULA for current device
                        var content = await this.enrollmentEulaService
                            .GetEnrollmentEulaContentAsync(deviceUdid, eula.EulaUUID)
                            .ConfigureAwait(false);

                        // Null content moves on to the next EULA, so one EULA whose text cannot be
                        // fetched does not block a later one.
                        if (content != null)
                        {
                            // Uses an exact, case-sensitive match on the UDID. The tile can be
                            // null if MyDevices is not loaded or lacks this device; it is passed
                            // to Show anyway.
                            var currentDeviceTile = this.MyDevices?.FirstOrDefault(d => d.DeviceUdid == deviceUdid);

                            await this.UiDispatcher.SafeActionAsync(() =>
                            {
                                this.eulaOverlayViewModel.Show(content, currentDeviceTile, eula.EulaUUID, deviceUdid);
                            });

                            // Returning here leaves any later matching EULAs for a future load.
                            return; // Only show one overlay at a time
                        }
                    }
                }

                // Reached only when no EULA for this device had retrievable content.
                this.logger.LogInformation("No pending enrollment EULA found for current device");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error checking enrollment EULAs");
            }
        }

        /// <summary>
        /// Shows the change-MFA button when the service returns any MFA device. It copies each MFA
        /// device's preferred flag onto the device tile with the same UDID.
        /// </summary>
        private async Task LoadMyMfaDevicesDataAsync()
        {
            try
            {
                var devices = await this.deviceSupportService.GetMyMfaDevicesDataAsync().ConfigureAwait(false);

                this.IsChangeMfaDeviceButtonVisible = devices.Any();
                // The MFA list is built only when device tiles exist, because the loop below needs
                // MyDevices to match against.
                if (devices.Any() && this.MyDevices != null)
                {
                    this.MyMfaDevicesData = new ObservableCollection<MyMfaDevice>( devices.Select(e => new MyMfaDevice
                    {
                        PreferredDevice = e.PreferredDevice,
                        DeviceUdid = e.DeviceUdid,
                        DeviceName = e.DeviceName,
                    }));

                    // Runs through the synchronous SafeAction without awaiting. An MFA device with
                    // no matching tile (exact UDID match) is ignored.
                    this.UiDispatcher.SafeAction(() =>
                    {
                        foreach (var mfaDevice in this.MyMfaDevicesData)
                        {
                            var device = this.MyDevices.FirstOrDefault(d => d.DeviceUdid == mfaDevice.DeviceUdid);
                            if (device != null)
                            {
                                device.IsPreferredDevice = mfaDevice.PreferredDevice;
                                this.logger.LogDebug("The preferred device udid is {udid} ", device.DeviceUdid);
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.LoadMyMfaDevicesDataAsync));
            }
        }

        private async Task ChangeMfaDevicesClickedAsync()
        {
            // Passes the currently loaded MFA list, which reflects the last completed load.
            await this.changeMfaDeviceDialogService.ShowAsync(this.MyMfaDevicesData).ConfigureAwait(false);
        }

        private async Task ContactInfoCommandClickedAsync(ContactInfoItem contactInfo)
        {
            try
            {
                // Only the email key is handled. Phone rows, or any other key, reach no branch and
                // do nothing.
                if (contactInfo.ContactInfoKey == "ContactInfo_Email")
                {
                    // Prefixes the stored value with "mailto:". A value that does not form a valid
                    // URI makes the Uri constructor throw, which is logged below.
                    var mailtoLink = new Uri("mailto:" + contactInfo.ContactInfoValue);
                    await this.launchServiceFactory.GetWeblinkLaunchService().LaunchWeblinkAsync(mailtoLink.ToString()).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.ContactInfoCommandClickedAsync));
            }
        }

        /// <summary>
        /// An async void event handler, so all work is wrapped in try/catch; an exception escaping
        /// here would not reach any caller that could observe it.
        /// </summary>
        private async void OnEulaActionCompleted(object sender, EulaActionCompletedEventArgs e)
        {
            try
            {
                // Refresh devices if needed
                if (e.DeviceListChanged)
                {
                    // Reloads tiles only when the event reports the device list changed. Otherwise
                    // the existing tiles are kept and only their EULA flags are refreshed.
                    await this.LoadMyDevicesAsync().ConfigureAwait(false);
                }

                // Always refresh pending EULA badges/actions
                await this.LoadPendingEulasForDevicesAsync(this.MyDevices?.Any() == true)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error refreshing data after EULA action");
            }
        }
    }
}
