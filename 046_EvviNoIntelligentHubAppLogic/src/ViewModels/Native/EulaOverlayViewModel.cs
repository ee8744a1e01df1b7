/*
 * Drives an overlay that asks the user to accept or decline an enrollment EULA for one device.
 * Show stores the EULA and device identifiers and makes the overlay visible, and Hide clears all
 * of them. The accept and decline commands call IEnrollmentEulaService with those identifiers.
 * Declining first asks for confirmation in a message dialog. When the service reports true, the
 * overlay hides and raises EulaActionCompleted for the parent.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// View model for EULA overlay that shows above device list
    /// </summary>
    public class EulaOverlayViewModel : ObservableObject, IEulaOverlayViewModel
    {
        private readonly IEnrollmentEulaService enrollmentEulaService;
        private readonly IContentMessageDialogService contentMessageDialogService;
        private readonly IResourceLoader resourceLoader;
        private readonly IUIDispatcher uiDispatcher;
        private readonly ILogger<EulaOverlayViewModel> logger;

        private bool isVisible;
        private EnrollmentEulaContent eulaContent;
        private MyDeviceTile device;
        /// <summary>
        /// These two identifiers are the only state the commands send to the service; both are set
        /// by Show and cleared by Hide.
        /// </summary>
        private string eulaUuid;
        private string deviceUdid;

        public EulaOverlayViewModel(
            IEnrollmentEulaService enrollmentEulaService,
            IContentMessageDialogService contentMessageDialogService,
            IResourceLoader resourceLoader,
            IUIDispatcher uiDispatcher,
            ILogger<EulaOverlayViewModel> logger)
        {
            this.enrollmentEulaService = enrollmentEulaService;
            this.contentMessageDialogService = contentMessageDialogService;
            this.resourceLoader = resourceLoader;
            this.uiDispatcher = uiDispatcher;
            this.logger = logger;

            // Both commands are built once, here, and stay the same instances for the life of the
            // view model.
            this.AcceptCommand = new AsyncRelayCommand(this.AcceptAsync);
            this.DeclineCommand = new AsyncRelayCommand(this.DeclineAsync);
        }

        public bool IsVisible
        {
            get => this.isVisible;
            private set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.isVisible, value));
        }

        public EnrollmentEulaContent EulaContent
        {
            get => this.eulaContent;
            private set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.eulaContent, value));
        }

        public MyDeviceTile Device
        {
            get => this.device;
            private set => this.uiDispatcher.SafeAction(() => this.SetProperty(ref this.device, value));
        }

        public ICommand AcceptCommand { get; }
        public ICommand DeclineCommand { get; }

        /// <summary>
        /// Raised only after a service call returns true, and always after Hide has cleared the
        /// overlay state.
        /// </summary>
        public event EventHandler<EulaActionCompletedEventArgs> EulaActionCompleted;

        /// <summary>
        /// The identifiers are stored before the bound properties change, so a command fired once
        /// the overlay shows already has them.
        /// </summary>
        public void Show(EnrollmentEulaContent content, MyDeviceTile device, string eulaUuid, string deviceUdid)
        {
            this.eulaUuid = eulaUuid;
            this.deviceUdid = deviceUdid;
            this.EulaContent = content;
            this.Device = device;
            this.IsVisible = true;
        }

        /// <summary>
        /// Clearing the identifiers makes any later accept or decline return at once until Show
        /// runs again.
        /// </summary>
        public void Hide()
        {
            this.IsVisible = false;
            this.EulaContent = null;
            this.Device = null;
            this.eulaUuid = null;
            this.deviceUdid = null;
        }

        /// <summary>
        /// If the service returns false, the overlay stays visible and no event is raised. A thrown
        /// exception is logged and the overlay also stays up, so the user can retry.
        /// </summary>
        private async Task AcceptAsync()
        {
            try
            {
                // Whitespace-only identifiers count as missing, so the service is never called
                // without both a device and a EULA.
                if (string.IsNullOrWhiteSpace(this.deviceUdid) || string.IsNullOrWhiteSpace(this.eulaUuid))
                {
                    return;
                }

                var deviceListChanged = await this.enrollmentEulaService.AcceptEnrollmentEulaAsync(this.deviceUdid, this.eulaUuid);
                if (deviceListChanged)
                {
                    this.logger.LogInformation("Enrollment EULA accepted for device: {DeviceUdid}", this.deviceUdid);
                    // Hide runs before the event, so handlers see the overlay already cleared.
                    this.Hide();

                    // Notify parent that EULA action completed
                    this.EulaActionCompleted?.Invoke(this, new EulaActionCompletedEventArgs { DeviceListChanged = false });
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to accept enrollment EULA");
            }
        }

        /// <summary>
        /// The user must confirm in a dialog whose primary button cancels and whose secondary
        /// button declines. Only the secondary result reaches the service; any other result leaves
        /// the overlay as it is.
        /// </summary>
        private async Task DeclineAsync()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.deviceUdid) || string.IsNullOrWhiteSpace(this.eulaUuid))
                {
                    return;
                }

                // Titles and button labels come from fixed resource keys, so each needs an entry
                // in the resources.
                var content = new ContentMessageModel()
                {
                    Visibility = true,
                    Title = this.resourceLoader.GetString("DeclineTermsOfUseTitle/Text"),
                    Content = this.resourceLoader.GetString("DeclineTermsOfUseContent/Text"),
                    PrimaryButtonText = this.resourceLoader.GetString("Cancel/Content"),
                    SecondaryButtonText = this.resourceLoader.GetString("DeclineAndUnenroll/Content")
                };

                // Show confirmation dialog before declining
                var result = await this.contentMessageDialogService.ShowAsync(content);

                if (result == ContentMessageDialogResult.Secondary)
                {
                    // The identifiers are read after the awaited dialog, so they are whatever Show
                    // or Hide left during that wait.
                    var deviceListChanged = await this.enrollmentEulaService.DeclineEnrollmentEulaAsync(this.deviceUdid, this.eulaUuid);
                    if (deviceListChanged)
                    {
                        this.logger.LogInformation("Device declined EULA and unenrolled successfully: {DeviceUdid}", this.deviceUdid);
                        // As on accept, the overlay clears before the parent is told, and here the
                        // event reports that the device list changed.
                        this.Hide();

                        // Notify parent that EULA action completed
                        this.EulaActionCompleted?.Invoke(this, new EulaActionCompletedEventArgs { DeviceListChanged = true });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog and from the service both end here, leaving the
                // overlay visible.
                this.logger.LogError(ex, "Failed to decline EULA and unenroll device");
            }
        }
    }
}
