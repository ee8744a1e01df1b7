/*
 * Drives a password dialog that launches an entitlement through a launch service picked by a
 * client key. SetData stores the entitlement and key; the sign-in command then asks the factory
 * for that service and awaits a launch with the typed password. A LaunchDialogResponseEvent from
 * the messenger either closes the dialog or keeps it open with an error shown. Closing raises
 * OnCloseDialog and completes TaskCompletion with true, which resumes anyone awaiting
 * ContentDialogTask. Property setters apply their changes through UiDispatcher.SafeAction.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class LaunchPasswordContentDialogViewModel : ObservableObject, ILaunchPasswordContentDialogViewModel
    {
        /// <summary>
        /// Set to true by an error response and reset to false by every CloseDialog call.
        /// </summary>
        private bool doNotClose;
        private Entitlement appNeedPassword;
        private readonly ILaunchServiceFactory launchServiceFactory;
        private readonly ILogger<LaunchPasswordContentDialogViewModel> logger;
        private string launchClient;
        private string launchPassword;
        private bool signInButtonEnabled;
        private bool showPasswordError;

        public event EventHandler OnCloseDialog;

        public bool DoNotClose
        {
            get
            {
                return doNotClose;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref doNotClose, value);
                });
            }
        }

        /// <summary>
        /// ContentDialogTask reads this property on each access, so assigning a new source changes
        /// which task later callers await.
        /// </summary>
        public TaskCompletionSource<bool> TaskCompletion { get; set; } = new TaskCompletionSource<bool>();

        public Task<bool> ContentDialogTask => this.TaskCompletion.Task;

        public IUIDispatcher UiDispatcher { get; }

        /// <summary>
        /// Each read of these properties builds a new command instance.
        /// </summary>
        public ICommand CloseCommand => new RelayCommand(CloseDialog);

        public ICommand SignInCommand => new AsyncRelayCommand(OnSignInClickedAsync);

        public void HandleCloseDialog()
        {
            // TrySetResult lets repeated closes pass without throwing; only the first result
            // counts.
            this.TaskCompletion.TrySetResult(true);
        }

        public Entitlement AppNeedPassword
        {
            get
            {
                return this.appNeedPassword;
            }

            set
            {
                UiDispatcher.SafeAction(() => {
                    appNeedPassword = value;
                });
            }
        }

        public string LaunchPassword
        {
            get
            {
                // Blank input reads as null, so "   " leaves sign-in disabled and passes null to
                // the launch call.
                return !string.IsNullOrWhiteSpace(this.launchPassword) ? this.launchPassword : null;
            }

            set
            {
                UiDispatcher.SafeAction(() => { 
                    SetProperty(ref this.launchPassword, value);
                    // SignInButtonEnabled is computed from this value, so its change is raised by
                    // hand.
                    OnPropertyChanged(nameof(SignInButtonEnabled));
                    if (!string.IsNullOrEmpty(value))
                    {
                        ShowPasswordError = false;
                    }
                });
                
            }
        }

        public bool SignInButtonEnabled
        { 
            get
            {
                // The getter recomputes and overwrites the field: "abc" gives 3 > 0, which is
                // true, while null gives a lifted comparison, which is false.
                this.signInButtonEnabled = LaunchPassword?.Length > 0;
                return this.signInButtonEnabled;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref this.signInButtonEnabled, value);
                });
            }
        }

        public bool ShowPasswordError 
        {
            get
            {
                // The error shows only while the flag is set and the password is not blank.
                return this.showPasswordError && !string.IsNullOrWhiteSpace(LaunchPassword);
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref this.showPasswordError, value);
                });
            }
        }

        public LaunchPasswordContentDialogViewModel(
            ILogger<LaunchPasswordContentDialogViewModel> logger,
            IUIDispatcher uiDispatcher,
            ILaunchServiceFactory launchServiceFactory,
            IMessenger messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            Validator.ValidateObject(launchServiceFactory, nameof(launchServiceFactory));
            Validator.ValidateObject(messenger, nameof(messenger));

            this.logger = logger;
            this.UiDispatcher = uiDispatcher;
            this.launchServiceFactory = launchServiceFactory;
            // TryRegister skips registration if this recipient already handles this message type.
            messenger.TryRegister<LaunchPasswordContentDialogViewModel, LaunchDialogResponseEvent>(this, (obj, eventMsg) => { 
                HandleCloseLaunchDialog(eventMsg.Value);
            });
        }

        internal void CloseDialog()
        {
            DoNotClose = false;
            ShowPasswordError = false;
            Close();
        }

        private async Task OnSignInClickedAsync()
        {
            try
            {
                // launchClient comes from SetData. If no service is found, nothing happens and the
                // dialog stays open.
                var launchService = launchServiceFactory.GetLaunchService(launchClient);

                if (launchService != null)
                {
                    bool canCloseDialog = await launchService.LaunchEntitlementAsync(AppNeedPassword, LaunchPassword)
                                                             .ConfigureAwait(false);
                    if (canCloseDialog)
                    {
                        CloseDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, using the method name as the message, and the dialog
                // still closes.
                logger.LogError(ex, nameof(OnSignInClickedAsync));
                CloseDialog();
            }
        }

        internal void Close()
        {
            // Handlers run before the task completes.
            this.OnCloseDialog?.Invoke(this, EventArgs.Empty);

            this.HandleCloseDialog();
            // Removing the event's own invocation list from itself leaves null, which detaches
            // every handler so a later Close raises nothing.
            this.OnCloseDialog -= OnCloseDialog;
        }

        internal void HandleCloseLaunchDialog(LaunchStatusApiResponse errorRes)
        {
            // A null or empty code counts as success and closes the dialog. Any other code keeps
            // it open and flags the password error.
            if (string.IsNullOrEmpty(errorRes.Code))
            {
                CloseDialog();
            }
            else
            {
                DoNotClose = true;
                ShowPasswordError = true;
            }
        }

        public void SetData(Entitlement entitlement, string launchClient)
        {
            // Call this before sign-in, because the launch service lookup uses the stored client
            // key.
            this.AppNeedPassword = entitlement;
            this.launchClient = launchClient;
        }
    }
}
