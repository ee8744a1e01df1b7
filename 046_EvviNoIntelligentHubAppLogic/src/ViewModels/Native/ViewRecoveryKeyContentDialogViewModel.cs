using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// ViewModel for the recovery key content dialog
    /// </summary>
    public class ViewRecoveryKeyContentDialogViewModel : ObservableObject
    {
        #region Declaration

        /// <summary>
        /// ILogger Instance
        /// </summary>
        private readonly ILogger<ViewRecoveryKeyContentDialogViewModel> logger;

        /// <summary>
        /// Device security details
        /// </summary>
        private SecurityDetailsInfo securityDetailsInfo;

        /// <summary>
        /// Recovery key preview
        /// </summary>
        private bool isRecoveryKeyPreview;

        /// <summary>
        /// New recovery key availability information
        /// </summary>
        private bool hasPersonalRecoveryKey;

        /// <summary>
        /// Old recovery key availability information
        /// </summary>
        private bool hasOldPersonalRecoveryKey;

        /// <summary>
        /// Recovery key emptystate information
        /// </summary>
        private bool isRecoveryKeyEmptyState;

        #endregion

        #region Events

        /// <summary>
        /// Close dialog event
        /// </summary>
        public event EventHandler OnCloseDialog;

        #endregion

        #region Properties

        /// <summary>
        /// Content dialog task
        /// </summary>
        public Task<bool> ContentDialogTask => TaskCompletion.Task;

        /// <summary>
        /// TaskCompletion property to handle confirm dialog close action from not hosting view
        /// </summary>
        public TaskCompletionSource<bool> TaskCompletion { get; set; } = new TaskCompletionSource<bool>();

        /// <summary>
        /// Reference at class level for ui dispatcher instance
        /// </summary>
        public IUIDispatcher UiDispatcher { get; }

        /// <summary>
        /// Close dialog command
        /// </summary>
        public ICommand CloseCommand => new RelayCommand(this.CloseDialog);

        /// <summary>
        /// Gets or sets the device UDID for which need to be shown details
        /// </summary>
        public string DeviceNeedSecurityDetailsUdid
        {
            // The value is only stored. Loading uses the deviceUdid argument passed to
            // LoadSecurityDetailsDataAsync.
            get;
            set;
        }

        /// <summary>
        /// Get and Set Recovery key info
        /// </summary>
        public SecurityDetailsInfo SecurityDetailsInfo
        {
            get => this.securityDetailsInfo;
            // All setters run through the UI dispatcher, because LoadSecurityDetailsDataAsync
            // resumes off the UI thread after ConfigureAwait(false).
            set => this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.securityDetailsInfo, value);
                });
        }

        /// <summary>
        /// Get and set Recovery Key Preview information
        /// </summary>
        public bool IsRecoveryKeyPreview
        {
            get => this.isRecoveryKeyPreview;
            set => this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.isRecoveryKeyPreview, value);
                });
        }

        /// <summary>
        /// Get and set Personal recovery key availability
        /// </summary>
        public bool HasPersonalRecoveryKey
        {
            get => this.hasPersonalRecoveryKey;
            set => this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.hasPersonalRecoveryKey, value);
                });
        }

        /// <summary>
        /// Get and set Old personal recovery key availability
        /// </summary>
        public bool HasOldPersonalRecoveryKey
        {
            get => this.hasOldPersonalRecoveryKey;
            set => this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.hasOldPersonalRecoveryKey, value);
                });
        }

        /// <summary>
        /// Get and set Recovery key emptystate preview
        /// </summary>
        public bool IsRecoveryKeyEmptyState
        {
            get => this.isRecoveryKeyEmptyState;
            set => this.UiDispatcher.SafeAction(() =>
            {
                this.SetProperty(ref this.isRecoveryKeyEmptyState, value);
            });
        }

        /// <summary>
        /// Reference at class level for device details service instance
        /// </summary>
        public IDeviceDetailsService deviceDetailsService
        {
            get;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="uiDispatcher"></param>
        /// <param name="deviceDetailsService"></param>
        public ViewRecoveryKeyContentDialogViewModel(ILogger<ViewRecoveryKeyContentDialogViewModel> logger,
            IUIDispatcher uiDispatcher, IDeviceDetailsService deviceDetailsService)
        {
            this.logger = logger;
            this.UiDispatcher = uiDispatcher;
            this.deviceDetailsService = deviceDetailsService;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Method get SecurityDetails data by passing device udid
        /// </summary>
        /// <param name="deviceUdid">device udid</param>
        public async Task LoadSecurityDetailsDataAsync(string deviceUdid)
        {
            try
            {

                // The preview stays on for the whole fetch. The finally block always turns it off,
                // whether the fetch succeeds, returns null or throws.
                this.IsRecoveryKeyPreview = true;

                // Getting the Security details data providing deviceUdid
                SecurityDetails? securityDetails = await this.deviceDetailsService.GetSecurityDetailsDataAsync(deviceUdid).ConfigureAwait(false);

                // if security details is not null
                if (securityDetails != null)
                {
                    // Assigning security details to Personal Recovery key and old personal recovery key
                    this.SecurityDetailsInfo = new SecurityDetailsInfo()
                    {
                        PersonalRecoveryKey = securityDetails.PersonalRecoveryKey,
                        OldPersonalRecoveryKey = securityDetails.OldPersonalRecoveryKey
                    };

                    // if both the recovery key are null then markedas isrecoveryKeyEmptyState istrue
                    var hasPersonalRecoveryKey = securityDetails.PersonalRecoveryKey != null;
                    var hasOldRecoveryKey = securityDetails.OldPersonalRecoveryKey != null;
                    // The empty state is shown only when both keys are null. An empty-string key
                    // still counts as present.
                    var isRecoveryKeyEmptyState = !hasPersonalRecoveryKey && !hasOldRecoveryKey;
                    this.HasPersonalRecoveryKey = hasPersonalRecoveryKey;
                    this.HasOldPersonalRecoveryKey = hasOldRecoveryKey;
                    this.IsRecoveryKeyEmptyState = isRecoveryKeyEmptyState;
                }
                else
                {
                    this.HasPersonalRecoveryKey = false;
                    this.HasOldPersonalRecoveryKey = false;
                    this.IsRecoveryKeyEmptyState = true;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(LoadSecurityDetailsDataAsync));
                // A failed fetch shows the empty state but does not reset HasPersonalRecoveryKey
                // or HasOldPersonalRecoveryKey.
                this.IsRecoveryKeyEmptyState = true;
            }
            finally
            {
                this.IsRecoveryKeyPreview = false;
            }
        }

        /// <summary>
        /// Sets the device udid
        /// </summary>
        /// <param name="deviceUdid"></param>
        public void SetData(string deviceUdid)
        {
            // This only stores the UDID and does not start any loading.
            this.DeviceNeedSecurityDetailsUdid = deviceUdid;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Close dialog
        /// </summary>
        private void CloseDialog()
        {
            // The null-conditional call handles the case where no handler is attached.
            this.OnCloseDialog?.Invoke(this, EventArgs.Empty);
            // This removes the event's own delegate list from itself, which detaches every
            // subscriber after a single close. A later close raises nothing unless handlers are
            // attached again.
            this.OnCloseDialog -= OnCloseDialog;
        }
        #endregion
    }
}
