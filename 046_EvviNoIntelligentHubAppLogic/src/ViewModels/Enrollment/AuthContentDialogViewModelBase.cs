using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    /// View model for authentication dialog.
    /// </summary>
    public abstract class AuthContentDialogViewModelBase : EnrollmentViewModelBase, IAuthContentDialogViewModel
    {
        private string loginHint = string.Empty;
        private bool hideDialog;
        private bool loginHintVisible;
        private string loginHintLinkColor;
        internal bool PromptGroupIdValue;
        internal bool PromptUserValue;
        internal bool ShowCancelValue;
        protected bool exitTasksCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthContentDialogViewModelBase"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="uiDispatcher">The UI dispatcher instance.</param>
        /// <param name="hubMessageQueue">The hub message queue instance.</param>
        /// <param name="messenger">The messenger instance.</param>
        /// <param name="deviceStatusService">The device status service instance.</param>
        /// <param name="resourceLoader">The resource loader instance.</param>
        protected AuthContentDialogViewModelBase(
            ILogger<AuthContentDialogViewModelBase> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IMessenger messenger,
            IDeviceStatusService deviceStatusService,
            IResourceLoader resourceLoader)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(deviceStatusService, nameof(deviceStatusService));

            this.Messenger = messenger;
            this.DeviceStatusService = deviceStatusService;
            // Cancel is shown by default; derived dialogs can hide it.
            this.ShowCancel = true;

            this.SubmitCommand = new RelayCommand(this.OnSubmitClicked);
            this.CancelCommand = new RelayCommand(this.OnCancelClicked);
            // A validated response closes the dialog; the registration is removed in
            // CompleteExitTasks when leaving and made again on the next arrival.
            this.Messenger.Register<AuthContentDialogViewModelBase, ResponseValidatedEvent>(this, (obj, @event) =>
            {
                /// Hide dialog on response success
                this.HideAndNavigateOut();
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether group ID prompt is required.
        /// </summary>
        public bool PromptGroupId
        {
            get { return this.PromptGroupIdValue; }
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.PromptGroupIdValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user login prompt is required.
        /// </summary>
        public bool PromptUser
        {
            get { return this.PromptUserValue; }
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.PromptUserValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cancel UI is shown.
        /// </summary>
        public bool ShowCancel
        {
            get { return this.ShowCancelValue; }
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.ShowCancelValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to hide dialog.
        /// </summary>
        public bool HideDialog
        {
            get
            {
                return this.hideDialog;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.hideDialog, value);
                });
            }
        }

        /// <summary>
        /// Gets or sets the login hint value.
        /// </summary>
        public string LoginHint
        {
            get { return this.loginHint; }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.loginHint, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show login hints.
        /// </summary>
        public bool LoginHintVisible
        {
            get
            {
                return this.loginHintVisible;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.loginHintVisible, value); });
            }
        }

        /// <summary>
        /// Gets or sets the login hint link color.
        /// </summary>
        public string LoginHintLinkColor
        {
            get => this.loginHintLinkColor;
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.loginHintLinkColor, value); });
            }
        }

        /// <summary>
        /// Gets or sets the submit command.
        /// </summary>
        public RelayCommand SubmitCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Gets the messenger service instance.
        /// </summary>
        public IMessenger Messenger { get; }

        /// <summary>
        /// Gets the device status service instance.
        /// </summary>
        public IDeviceStatusService DeviceStatusService { get; }

        /// <summary>
        /// Gets a value indicating whether submit is enabled on dialog.
        /// </summary>
        public abstract bool EnableSubmit { get; }

        /// <summary>
        /// On clicked of submit.
        /// </summary>
        protected abstract void OnSubmitClicked();

        /// <summary>
        /// Runs the derived class's cancel logic before leaving, so its cancel response goes out
        /// while this view model is still the active page.
        /// </summary>
        protected virtual void OnCancelClicked()
        {
            this.Cancel();
            this.HideAndNavigateOut();
        }

        /// <summary>
        /// Cancel operation.
        /// </summary>
        protected abstract void Cancel();

        /// <summary>
        /// Leaves by navigating back rather than through the HideDialog flag that is declared on
        /// this class.
        /// </summary>
        private void HideAndNavigateOut()
        {
            Experience.GoBack();
        }

        /// <inheritdoc/>
        public override void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            base.HandleNavigatedTo(e);
            if (this.exitTasksCompleted)
            {
                this.Messenger.Register<AuthContentDialogViewModelBase, ResponseValidatedEvent>(this, (obj, @event) =>
                {
                    this.HideAndNavigateOut();
                });
            }

            // Each new visit re-arms the exit tasks so they run again the next time the dialog is
            // left.
            this.exitTasksCompleted = false;
        }

        /// <inheritdoc/>
        public override async void HandleNavigatingFrom(NavigatingFromEventArgs e)
        {
            // async void: the base handler runs only after the exit tasks finish, and any
            // exception there cannot be awaited by the caller.
            if (!this.exitTasksCompleted)
            {
                // ConfigureAwait(false) lets the rest of this handler, including the base call,
                // run off the UI thread.
                await this.CompleteExitTasks().ConfigureAwait(false);
            }

            base.HandleNavigatingFrom(e);
        }

        /// <summary>
        /// Complete this scenario exit tasks if not done already.
        /// </summary>
        private async Task CompleteExitTasks()
        {
            /// Unregister from events towards exit from current scenario.
            this.Messenger.Unregister<ResponseValidatedEvent>(this);
            // Refreshes device status with false before the flag is set, so a failure leaves the
            // exit tasks to be retried.
            await this.DeviceStatusService.GetDeviceStatus(false).ConfigureAwait(false);
            // Guards against running twice, since both PreviewNavigationFrom and
            // HandleNavigatingFrom call this method.
            this.exitTasksCompleted = true;
        }

        /// <inheritdoc/>
        public override async Task PreviewNavigationFrom()
        {
            // Lets the navigation service finish the exit tasks before navigating, which
            // HandleNavigatingFrom cannot wait for as async void.
            if (!this.exitTasksCompleted)
            {
                await this.CompleteExitTasks().ConfigureAwait(false);
            }
        }
    }
}
