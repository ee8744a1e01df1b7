/*
 * Turns the enrollment step's terms-of-use text into a themed HTML page and sends the user's
 * answer back as an enrollment response. SetRequestData wraps the terms field in HTML and then
 * raises PageLoaded. Agree sends a Next response with TermsOfUseAgreed set to "true" and waits for
 * a ResponseValidatedEvent from the messenger to hide the page and navigate out. Decline asks for
 * confirmation unless showInModal is set, then sends a Back response with "false" and navigates
 * out at once. Dispose removes the messenger registration made in the constructor.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Input;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using Validator = EvviNo.Hub.Sdk.Validation.Validator;
    using EvviNo.IntelligentHub.App.Logic.Utils;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using HubApi = EvviNo.Hub.HubApi.Enrollment;

    public class TermsAndConditionsPageViewModel : EnrollmentViewModelBase, IDisposable
    {
        /// <summary>
        /// Holds the complete HTML document built in SetRequestData, not the raw terms text.
        /// </summary>
        private string termsAndConditions;
        /// <summary>
        /// When true, ConfirmDecline returns true without showing the dialog; HideAndNavigateOut
        /// resets it to false.
        /// </summary>
        private bool showInModal;
        /// <summary>
        /// Set to true by HideAndNavigateOut so the bound view can close the dialog.
        /// </summary>
        private bool hideDialog;
        /// <summary>
        /// Guards Dispose so the messenger unregister runs at most once.
        /// </summary>
        private bool disposedValue;

        public TermsAndConditionsPageViewModel(ILogger<TermsAndConditionsPageViewModel> logger, IContentMessageDialogService dialogService, IResourceLoader resourceLoader, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IMessenger messenger)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(dialogService, nameof(dialogService));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            Validator.ValidateObject(messenger, nameof(messenger));

            this.DialogService = dialogService;
            this.ResourceLoader = resourceLoader;
            this.Messenger = messenger;

            this.AgreeClicked = new RelayCommand(this.OnAgreeClicked);
            this.DeclineClicked = new AsyncRelayCommand(this.OnDeclineClicked);
            // The registration is keyed on this instance, and Dispose unregisters it; each
            // ResponseValidatedEvent received until then hides the page and navigates back.
            this.Messenger.Register<TermsAndConditionsPageViewModel, ResponseValidatedEvent>(this, (obj, @event) => { HideAndNavigateOut(); });
        }

        /// <summary>
        /// Raised at the end of SetRequestData, even when the terms field is absent.
        /// </summary>
        public event EventHandler PageLoaded;

        public RelayCommand AgreeClicked { get; private set; }

        public AsyncRelayCommand DeclineClicked { get; private set; }

        public string TermsAndConditions
        {
            get
            {
                return this.termsAndConditions;
            }

            set
            {
                // Runs SetProperty through the UI dispatcher so the change notification is raised
                // there, whatever thread sets the value.
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.termsAndConditions, value);
                });
            }
        }

        public bool HideDialog
        {
            get
            {
                return this.hideDialog;
            }

            set
            {
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.hideDialog, value);
                });
            }
        }

        private IContentMessageDialogService DialogService { get; }

        private IResourceLoader ResourceLoader { get; }

        private IMessenger Messenger { get; }

        protected override void SetRequestData()
        {
            // If the field is missing, TermsAndConditions keeps its previous value, but PageLoaded
            // still fires below.
            if (TryGetFieldValue(HubApi.EnrollmentField.TermsOfUse, out string termsOfUseValue))
            {
                // When IsCurrentThemeDark returns true, the text is white on a #141414 background;
                // when it returns false, the text is black on white.
                var isLightTheme = Helper.IsCurrentThemeDark();
                var foregroundColor = isLightTheme ? "#FFFFFF" : "#000000";
                var backgroundColorColor = isLightTheme ? "#141414" : "#FFFFFF";

                // Braces are doubled so the interpolated verbatim string emits literal CSS braces;
                // termsOfUseValue is inserted as-is into the body, so its markup renders as HTML.
                this.TermsAndConditions = $@"<html>
                      <head>
                      <style type=""text/css"">
                      body {{
                          font-family: ""Segoe UI""; 
                          font-size: 15px; 
                          padding: 0px 10px 0px 10px;
                          color: {foregroundColor};
                          background-color: {backgroundColorColor};
                      }}
                      </style>
                      </head>
                      <body> {termsOfUseValue} </body>
                      </html>";
            }

            PageLoaded?.Invoke(this, new EventArgs());
        }

        private void OnAgreeClicked()
        {
            // The progress ring is not cleared here; the page stays busy until navigation or
            // another handler changes it.
            this.IsProgressRingVisible = true;
            HubApi.EnrollmentResponse request = new()
            {
                Step = this.GetEnrollmentStep(),
                Action = HubApi.StepAction.Next,
            };

            request.DataField.Add(
                new HubApi.EnrollmentDataField()
                {
                    Field = HubApi.EnrollmentField.TermsOfUseAgreed,
                    FieldValue = bool.TrueString.ToLowerInvariant(),
                });
            this.SendResponse(request);
        }

        private async Task OnDeclineClicked()
        {
            try
            {
                // Exceptions from the dialog or from sending are caught below and logged.
                var result = await this.ConfirmDecline();

                // False when the user picked the primary "No" button or closed the dialog with any
                // result other than Secondary.
                if (result)
                {
                    this.IsProgressRingVisible = true;
                    HubApi.EnrollmentResponse request = new()
                    {
                        Step = this.GetEnrollmentStep(),
                        Action = HubApi.StepAction.Back,
                    };

                    request.DataField.Add(
                        new HubApi.EnrollmentDataField()
                        {
                            Field = HubApi.EnrollmentField.TermsOfUseAgreed,
                            FieldValue = bool.FalseString.ToLowerInvariant(),
                        });
                    this.SendResponse(request);
                    // Unlike agree, decline navigates out right after sending instead of waiting
                    // for ResponseValidatedEvent.
                    this.HideAndNavigateOut();
                    this.IsProgressRingVisible = true;
                }
            }
            catch (Exception exception)
            {
                // The method name is the log message; the exception is not rethrown, so the
                // command completes normally.
                this.Logger.LogError(exception, nameof(this.OnDeclineClicked));
            }
        }

        private async Task<bool> ConfirmDecline()
        {
            if (showInModal)
            {
                return true;
            }

            var userResult = await this.DialogService.ShowAsync(
                new ContentMessageModel()
                {
                    Visibility = true,
                    Title = this.ResourceLoader.GetString("DeclineTerms"),
                    Content = this.ResourceLoader.GetString("DeclineTermsContent"),
                    PrimaryButtonText = this.ResourceLoader.GetString("No"),
                    SecondaryButtonText = this.ResourceLoader.GetString("Yes"),
                });

            // The secondary button carries the "Yes" text, so only that choice confirms the
            // decline.
            return userResult == ContentMessageDialogResult.Secondary;
        }

        private void HideAndNavigateOut()
        {
            // Passes null as the navigation argument before the hide flag is set and the back
            // navigation runs.
            this.HandleNavigatingFrom(null);
            this.HideDialog = true;
            this.showInModal = false;
            Experience.GoBack();
        }

        #region Dispose Resources
        /// <summary>
        /// Only the disposing path unregisters from the messenger; either path marks the instance
        /// as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.Messenger.Unregister<ResponseValidatedEvent>(this);
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
